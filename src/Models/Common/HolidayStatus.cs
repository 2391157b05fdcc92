/*
 * The states a holiday can be in, with Unknown as the zero default.
 */
namespace ValviRel.Mobile.Models.Common;

public enum HolidayStatus
{
    Unknown,
    AuthorisedOps,
    ApprovedPayroll,
    Unapproved,
    Worked
}
