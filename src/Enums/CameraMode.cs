/*
 * Chooses between taking a new picture and choosing an existing one.
 */
namespace ValviRel.Mobile.Enums;

public enum CameraMode
{
    TakePicture,
    ChoosePicture
}
