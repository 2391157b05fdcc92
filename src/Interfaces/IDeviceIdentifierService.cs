/*
 * Contract that returns a string identifying the current device.
 */
namespace ValviRel.Mobile.Interfaces;
public interface IDeviceIdentifierService
{
    string GetDeviceId();
}
