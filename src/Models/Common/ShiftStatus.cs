/*
 * The states a shift can be in, from scheduled and in progress through to worked and reconciled,
 * with Unknown as the zero default.
 */
namespace ValviRel.Mobile.Models.Common;

public enum ShiftStatus
{
    Unknown,
    Available,
    Banned,
    InProgress,
    Leaver,
    NotAvailable,
    Standdown,
    Scheduled,
    Suspended,
    WorkedLate,
    WorkedReconciled,
    WorkedNotReconciled
}
