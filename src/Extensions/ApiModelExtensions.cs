/*
 * Derives display values from API models. It turns a shift's status and reconciled booking times
 * into time-range and duration text, converts site coordinates to a position, and projects an
 * expected shift end. GetDuration passes its span to FormatTime, which picks one of three
 * localized formats. IsUnauthorised also treats an expired logged-in account as unauthorised, even
 * without a 401 response.
 */
using System;
using System.Net;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.APIService;

namespace ValviRel.Mobile.Extensions;

public static class ApiModelExtensions
{
    public static bool IsUnauthorised(this HttpResult result, IAPIService? apiService)
    {
        return result?.RawResponse?.StatusCode == HttpStatusCode.Unauthorized
            || apiService?.LoggedInAccount?.HasExpired == true;
    }

    public static GeoPosition? GeoPosition(this SiteInfo? site)
    {
        // A position is returned only when both coordinates are present.
        if (site?.Latitude != null && site.Longitude != null)
        {
            return new(site.Latitude.Value, site.Longitude.Value);
        }

        return null;
    }

    public static string GetShiftTimes(this Shift shift, bool includeDay = true)
    {
        // Worked or in-progress shifts show only a start time, and a reconciled shift uses its
        // booked-on time when one exists.
        if (shift.ShiftStatus is ShiftStatus.WorkedReconciled or ShiftStatus.InProgress or ShiftStatus.WorkedNotReconciled)
        {
            DateTimeOffset startTime = shift.StartTime;

            if (shift.ShiftStatus == ShiftStatus.WorkedReconciled)
            {
                if (shift.ReconciledBookedOnTime.HasValue)
                {
                    startTime = shift.ReconciledBookedOnTime.Value;
                }
            }

            if (includeDay)
            {
                return $"{startTime:ddd HH:mm}";
            }
            else
            {
                return $"{startTime:HH:mm}";
            }
        }

        DateTimeOffset start = shift.StartTime;
        DateTimeOffset end = shift.EndTime;

        // Reconciled times replace the schedule only when both exist, so start and end never come
        // from different sources.
        if (shift.ReconciledBookedOnTime.HasValue && shift.ReconciledBookedOffTime.HasValue)
        {
            start = shift.ReconciledBookedOnTime.Value;
            end = shift.ReconciledBookedOffTime.Value;
        }

        if (!includeDay)
        {
            return $"{start:HH:mm} - {end:HH:mm}";
        }
        else if (start.Date != end.Date)
        {
            return $"{start:ddd HH:mm} - {end:ddd HH:mm}";
        }
        else
        {
            return $"{start:ddd HH:mm} - {end:HH:mm}";
        }
    }

    public static string? GetDuration(this Shift shift)
    {
        if (shift?.ScheduledHours == null)
        {
            return null;
        }

        // The value is read as seconds. A reconciled shift with reconciled hours uses that value
        // instead.
        var duration = TimeSpan.FromSeconds(shift.ScheduledHours.Value);

        if (shift?.ShiftStatus == ShiftStatus.WorkedReconciled && shift?.ReconciledHours != null)
        {
            duration = TimeSpan.FromSeconds(shift.ReconciledHours.Value);
        }

        return duration.FormatTime();
    }

    public static string FormatTime(this TimeSpan duration)
    {
        // Hours are floored, so 90 minutes gives 1 hour and 30 minutes. A whole number of hours
        // drops the minutes.
        var numHours = (int)Math.Floor(duration.TotalHours);

        if (duration.TotalHours < 1)
        {
            return string.Format(CoreStringResources.Appointment_Duration_Mins, duration.Minutes);
        }
        else if (duration.Minutes < 1)
        {
            return string.Format(CoreStringResources.Appointment_Duration_Hours, numHours);
        }
        else
        {
            return string.Format(CoreStringResources.Appointment_Duration_Mins_And_Hours, numHours, duration.Minutes);
        }
    }

    public static DateTimeOffset? GetAnticipatedShiftEndTime(this Shift shift)
    {
        if (shift.ScheduledHours == null)
        {
            return null;
        }

        var startTime = shift.StartTime;

        // Only in-progress or worked-but-unreconciled shifts get an end, computed as start plus
        // the scheduled seconds.
        if (shift.ShiftStatus == ShiftStatus.InProgress || shift.ShiftStatus == ShiftStatus.WorkedNotReconciled)
        {
            return startTime.AddSeconds(shift.ScheduledHours.Value);
        }

        return null;
    }
}
