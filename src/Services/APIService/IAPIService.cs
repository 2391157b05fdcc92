/*
 * Contract for the backend calls: login and logout, and time-ranged calendar, shift, holiday and
 * summary queries. It also covers booking, site info, duress calls, holiday creation and a SAS
 * fetch. Each call takes a cancellation token and returns an HttpResult that wraps its response
 * set, and callers such as EndShiftBehaviour check that result's IsCompleted, Error and Response.
 * LoggedInAccount and Culture are settable state that every caller of the service shares.
 */
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Models.Request;
using ValviRel.Mobile.Models.Response;
using ValviRel.Mobile.Helpers;
using System.Globalization;

namespace ValviRel.Mobile.Services.APIService;
public interface IAPIService
{
    public AccountToken LoggedInAccount { get; set; }
    public CultureInfo Culture { get; set; }
    Task<HttpResult<LoginResponseSet>> LoginAsync(string emailAddress, string password, string description, CancellationToken cancellationToken);
    Task<HttpResult<CalendarResponseSet>> CalendarAsync(DateTimeOffset startTime, DateTimeOffset endTime, CalendarFilterBy filterBy, CancellationToken cancellationToken);
    Task<HttpResult<ShiftResponseSet>> ShiftsAsync(DateTimeOffset startTime, DateTimeOffset endTime, CancellationToken cancellationToken);
    Task<HttpResult<HolidayResponseSet>> HolidaysAsync(DateTimeOffset startTime, DateTimeOffset endTime, CancellationToken cancellationToken);
    /// <summary>
    /// One call carries book on, book off and check calls, told apart by the ClockType in the
    /// request's ClockRequest.
    /// </summary>
    Task<HttpResult<BookResponseSet>> BookAsync(BookRequestSet request, CancellationToken cancellationToken);
    Task<HttpResult<ForgottenPasswordResponseSet>> ForgottenPasswordAsync(string emailAddress, CancellationToken cancellationToken);
    Task<HttpResult<LogoutResponseSet>> LogoutAsync(CancellationToken cancellationToken);
    Task<HttpResult<SiteInfoResponseSet>> SiteInfoAsync(long siteCode, CancellationToken cancellationToken);
    /// <summary>
    /// Every location and ID argument is nullable, so a duress call can be made without a position
    /// fix.
    /// </summary>
    Task<HttpResult<DuressCallResponseSet>> DuressCallAsync(double? latitude, double? longitude, long? duressID, long? siteCode, CancellationToken cancellationToken);
    Task<HttpResult<SummaryResponseSet>> SummaryAsync(DateTimeOffset startTime, DateTimeOffset endTime, CancellationToken cancellationToken);
    Task<HttpResult<CreateHolidayResponseSet>> CreateHolidayAsync(DateTimeOffset startTime, DateTimeOffset endTime, long? siteCode, CancellationToken cancellationToken);
    Task<HttpResult<SASResponse>> GetSasAsync(CancellationToken cancellationToken);
}
