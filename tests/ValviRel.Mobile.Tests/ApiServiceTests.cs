using System.Net.Http;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Models.Request;
using ValviRel.Mobile.Services.APIService;
using Xunit;

namespace ValviRel.Mobile.Tests;

[Collection("app")]
public class ApiServiceTests
{
    [Fact]
    public async Task LogsInAndReadsCalendarAndSite()
    {
        await using var backend = await Backend.StartAsync();
        var api = new APIService();

        // A wrong password is expected to come back as an error header with a description, not an
        // exception, and to leave LoggedInAccount null.
        var wrong = await api.LoginAsync(Backend.Alice, "nope", "device", default);
        Assert.True(wrong.Response.ResponseHeader.Error);
        Assert.False(string.IsNullOrWhiteSpace(wrong.Response.ResponseHeader.ErrorDescription));
        Assert.Null(api.LoggedInAccount);

        // The upper-cased email must still log in, so the login cannot depend on the email's case.
        var login = await api.LoginAsync(Backend.Alice.ToUpper(), Backend.AlicePassword, "device", default);
        Assert.True(login.IsCompleted && login.ResponseHeaderSuccess);
        Assert.True(api.IsLoggedIn);

        // The window runs from 30 days back to 30 days ahead. It must hold a future scheduled
        // shift, a completed one, no shift with status SD, and at least one holiday.
        var calendar = await api.CalendarAsync(DateTimeOffset.Now.AddDays(-30), DateTimeOffset.Now.AddDays(30), CalendarFilterBy.All, default);
        var shifts = calendar.Response.CalendarResult.Shifts;
        Assert.Contains(shifts, s => s.ShiftStatus == ShiftStatus.Scheduled && s.StartTime.Value > DateTimeOffset.Now);
        Assert.Contains(shifts, s => s.IsCompleted);
        Assert.DoesNotContain(shifts, s => s.Status == "SD");
        Assert.NotEmpty(calendar.Response.CalendarResult.Holidays);

        var site = await api.SiteInfoAsync(shifts[0].SiteCode, default);
        Assert.Equal(shifts[0].SiteCode, site.Response.SiteResult.SiteCode);
        // 999999 is expected to match no site, giving an error header instead of a result.
        Assert.True((await api.SiteInfoAsync(999999, default)).Response.ResponseHeader.Error);
    }

    [Fact]
    public async Task BookOnOutsideItsWindowIsRefused()
    {
        await using var backend = await Backend.StartAsync();
        var api = new APIService();
        await api.LoginAsync(Backend.Alice, Backend.AlicePassword, "device", default);
        // Shift 1002 is read from the server's own state so the request carries its real site and
        // week ending; only the book-on time window should make it fail.
        var later = backend.State.Shifts.Single(s => s.ShiftId == 1002);

        var result = await api.BookAsync(new BookRequestSet
        {
            ClockRequest = new BookRequestSet.Request { ShiftID = 1002, SiteCode = later.SiteCode, WeekEndingDate = later.WeekEndingDate, ClockType = ClockType.BookOn }
        }, default);

        Assert.True(result.Response.ResponseHeader.Error);
        Assert.False(string.IsNullOrWhiteSpace(result.Response.ResponseHeader.ErrorDescription));
        // The status on the server must still be SH, so the refusal changed nothing.
        Assert.Equal("SH", later.Status);
    }

    [Fact]
    public async Task RevokedTokenRaisesLogUserOut()
    {
        await using var backend = await Backend.StartAsync();
        var api = new APIService();
        await api.LoginAsync(Backend.Alice, Backend.AlicePassword, "device", default);
        // Revoking the token in server state makes the next call come back Unauthorized.
        backend.State.RevokedTokens.Add(api.LoggedInAccount.Token);
        var raised = 0;
        EventHandler handler = (s, e) => raised++;
        WebHelper.LogUserOut += handler;
        try
        {
            var result = await api.CalendarAsync(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1), CalendarFilterBy.All, default);
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, result.RawResponse.StatusCode);
            Assert.False(result.IsCompleted);
        }
        finally
        {
            // LogUserOut is static, so the handler is removed even on failure, or it would count
            // raises in later tests.
            WebHelper.LogUserOut -= handler;
        }
        // Exactly one raise, and the service must have dropped the account.
        Assert.Equal(1, raised);
        Assert.Null(api.LoggedInAccount);
    }

    [Fact]
    public async Task ServerDownGivesError()
    {
        // FreePort releases the port it found, so nothing listens there. No backend is started,
        // and the failure must be kept in result.Error as an HttpRequestException rather than
        // thrown.
        WebHelper.BaseAddress = $"http://127.0.0.1:{Backend.FreePort()}/";
        var result = await new APIService().LoginAsync(Backend.Alice, Backend.AlicePassword, "device", default);
        Assert.False(result.IsCompleted);
        Assert.IsType<HttpRequestException>(result.Error);
    }
}
