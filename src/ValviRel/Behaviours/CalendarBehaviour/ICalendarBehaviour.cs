/*
 * Calendar refresh: update only when needed and return a bool, force an update that returns a
 * recache result, or refresh in-progress shifts.
 */
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;

namespace ValviRel.Behaviours.CalendarBehaviour;

public interface ICalendarBehaviour
{
    Task<bool> UpdateIfNeededAsync();
    Task<CalendarBehaviour.CalendarRecacheResult> UpdateAsync();

    Task RefreshInProgress();
}
