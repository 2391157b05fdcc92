/*
 * Shared photo settings: a maximum dimension of 750 and a standard quality of 95.
 */
namespace ValviRel.Mobile.Constants;
public static class PhotoConstants
{
    public const int MaxDimension = 750;
    public const int StandardQuality = 95;
}
