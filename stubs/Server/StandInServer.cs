// Stand-in for the real backend: every call of the app's IAPIService, the announcements feed and the
// two browser pages, on the in-memory ServerState.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Sas;
using Microsoft.IdentityModel.Tokens;

namespace ValviRel.StandIn.Server;

public static class StandInServer
{
    public const string DevAccountName = "devstoreaccount1";
    public const string DevAccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

    static readonly SymmetricSecurityKey SigningKey = new(RandomNumberGenerator.GetBytes(32));

    public static WebApplication Create(string url, string seedFile = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var state = new ServerState();
        state.LoadSeed(seedFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        builder.Services.AddSingleton(state);

        var app = builder.Build();
        var api = app.MapGroup("/api").AddEndpointFilter((ctx, next) =>
        {
            lock (state)
                return ValueTask.FromResult(next(ctx).AsTask().GetAwaiter().GetResult());
        });

        api.MapPost("/login", (LoginBody body) => Login(state, body?.LoginRequest));
        api.MapPost("/forgottenpassword", (ForgottenPasswordBody body) =>
        {
            var user = state.FindUser(body?.PasswordRequest?.EmailID);
            if (user == null)
                return Fail("We could not find an account with that email address.", "UnknownEmail");
            state.ForgottenPasswordRequests.Add(new ForgottenPasswordRequest(user.Email, state.Now));
            return Ok(null, null);
        });
        api.MapPost("/logout", (HttpContext http) => Authed(state, http, s =>
        {
            state.RevokedTokens.Add(s.Token);
            state.Sessions.Remove(s);
            return Ok("LogoutResult", new { });
        }));
        api.MapGet("/calendar", (HttpContext http, string StartTime, string EndTime, int? FilterBy) => Authed(state, http, s =>
        {
            if (!TryRange(StartTime, EndTime, out var from, out var to))
                return Fail("StartTime and EndTime must be ISO-8601 times with the start before the end.", "BadRange");
            var filter = FilterBy ?? 0;
            var shifts = filter == 2 ? new List<Shift>() : UserShifts(state, s, from, to).Where(x => filter != 3 || x.Status == "IP").ToList();
            var holidays = filter is 1 or 3 ? new List<Holiday>() : UserHolidays(state, s, from, to);
            return Ok("CalendarResult", new { Shifts = shifts, Holidays = holidays });
        }));
        api.MapGet("/shifts", (HttpContext http, string StartTime, string EndTime) => Authed(state, http, s =>
            TryRange(StartTime, EndTime, out var from, out var to)
                ? Ok("ShiftResult", new { Shifts = UserShifts(state, s, from, to) })
                : Fail("StartTime and EndTime must be ISO-8601 times with the start before the end.", "BadRange")));
        api.MapGet("/holidays", (HttpContext http, string StartTime, string EndTime) => Authed(state, http, s =>
            TryRange(StartTime, EndTime, out var from, out var to)
                ? Ok("HolidayResult", new { Holidays = UserHolidays(state, s, from, to) })
                : Fail("StartTime and EndTime must be ISO-8601 times with the start before the end.", "BadRange")));
        api.MapPost("/holidays/create", (HttpContext http, HolidayBody body) => Authed(state, http, s =>
        {
            var r = body?.HolidayRequest;
            if (r == null || r.StartTime == default || r.EndTime == default)
                return Fail("A holiday needs a start and an end.", "BadRequest");
            if (r.StartTime > r.EndTime)
                return Fail("The holiday ends before it starts.", "BadRange");
            if (state.Holidays.Any(h => h.UserEmail == s.Email && h.StartTime < r.EndTime && r.StartTime < h.EndTime))
                return Fail("You already have a holiday in that period.", "Overlap");
            var holiday = new Holiday { UserEmail = s.Email, SiteCode = r.SiteCode, StartTime = r.StartTime, EndTime = r.EndTime, Status = "HU" };
            state.Holidays.Add(holiday);
            return Ok("HolidayResult", new[] { holiday });
        }));
        api.MapGet("/siteinfo", (HttpContext http, long? SiteCode) => Authed(state, http, s =>
            state.FindSite(SiteCode ?? -1) is { } site ? Ok("SiteResult", site) : Fail($"Site {SiteCode} is not known.", "UnknownSite")));
        api.MapPost("/book", (HttpContext http, BookBody body) => Authed(state, http, s => Book(state, s, body?.ClockRequest)));
        api.MapPost("/duress", (HttpContext http, DuressBody body) => Authed(state, http, s =>
        {
            var r = body?.DuressRequest ?? new DuressRequest();
            DuressAlert alert;
            if (r.DuressID == null)
            {
                var site = r.SiteCode ?? state.Shifts.FirstOrDefault(x => x.UserEmail == s.Email && x.Status == "IP")?.SiteCode ?? 0;
                alert = new DuressAlert { DuressID = state.DuressAlerts.Count + 1, UserEmail = s.Email, SiteCode = site, CreatedAt = state.Now };
                state.DuressAlerts.Add(alert);
            }
            else
            {
                alert = state.DuressAlerts.FirstOrDefault(a => a.DuressID == r.DuressID && a.UserEmail == s.Email);
                if (alert == null)
                    return Fail($"Duress call {r.DuressID} is not known.", "UnknownDuress");
            }
            if (r.Latitude != null || r.Longitude != null)
                alert.Positions.Add(new CheckCall { Time = state.Now, Latitude = r.Latitude, Longitude = r.Longitude });
            return Ok("DuressResult", new { alert.DuressID, alert.SiteCode });
        }));
        api.MapGet("/summary", (HttpContext http, string StartDate, string EndDate) => Authed(state, http, s =>
            TryRange(StartDate, EndDate, out var from, out var to) && (to - from).TotalDays <= 400
                ? Ok("EmployeeSummaryResult", new { EmployeeSummary = Summary(state, s, from, to) })
                : Fail("StartDate and EndDate must be ISO-8601 times at most 400 days apart, the start first.", "BadRange")));
        api.MapGet("/sas", (HttpContext http) => Authed(state, http, s =>
        {
            try { return Results.Text(Sas(state), "text/plain"); }
            catch (Exception ex) { app.Logger.LogError(ex, "SAS for {Container} failed", state.BlobContainerUrl); return Results.StatusCode(503); }
        }));
        api.MapGet("/articles", () => Results.Json(new { data = state.Articles.Select(ArticleJson) }));
        api.MapGet("/articles/{id}", (string id) =>
            state.Articles.FirstOrDefault(a => a.Id == id) is { } a ? Results.Json(new { data = ArticleJson(a) }) : Results.NotFound());

        app.MapGet("/wpp", () => Page("Workforce portal", "Stand-in workforce portal: rotas, details and documents."));
        app.MapGet("/wpp/payslips", () => Page("Payslips", "Stand-in payslips page: your payslips would be listed here."));
        return app;
    }

    static IResult Page(string title, string text) =>
        Results.Content($"<!DOCTYPE html><html><head><title>{title}</title></head><body><h1>{title}</h1><p>{text}</p></body></html>", "text/html");

    static IResult Ok(string name, object result) => Envelope(false, null, null, name, result);

    static IResult Fail(string description, string code) => Envelope(true, description, code, null, null);

    static IResult Envelope(bool error, string description, string code, string name, object result)
    {
        var set = new Dictionary<string, object>
        {
            ["ResponseHeader"] = new { Error = error, ErrorDescription = description, ErrorCode = code }
        };
        if (name != null)
            set[name] = result;
        return Results.Json(new { ResultSet = set });
    }

    static IResult Authed(ServerState state, HttpContext http, Func<Session, IResult> handler)
    {
        var auth = http.Request.Headers.Authorization.ToString();
        var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : null;
        var session = state.Sessions.FirstOrDefault(s => s.Token == token);
        if (token == null || session == null || state.RevokedTokens.Contains(token)
            || session.ExpiresAt <= state.Now || session.Key != http.Request.Headers["Key"].ToString())
            return Results.StatusCode(StatusCodes.Status401Unauthorized);
        return handler(session);
    }

    static IResult Login(ServerState state, LoginRequest r)
    {
        var user = state.FindUser(r?.UserCode);
        if (user == null || string.IsNullOrEmpty(r.Password) || !BCrypt.Net.BCrypt.Verify(r.Password, user.PasswordHash))
            return Fail("The email address or password is incorrect.", "InvalidCredentials");

        var issued = state.Now;
        var payload = new JwtPayload
        {
            { "sub", user.Email },
            { "jti", Guid.NewGuid().ToString("N") },
            { "expires_in", (int)state.TokenLifetime.TotalSeconds },
            { "issued_at", issued.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ") },
            { "exp", (issued + state.TokenLifetime).ToUnixTimeSeconds() }
        };
        var jwt = new JwtSecurityToken(new JwtHeader(new SigningCredentials(SigningKey, SecurityAlgorithms.HmacSha256)), payload);
        var session = new Session
        {
            Token = new JwtSecurityTokenHandler().WriteToken(jwt),
            Key = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)),
            Email = user.Email,
            Description = r.Description,
            IssuedAt = issued,
            ExpiresAt = issued + state.TokenLifetime
        };
        state.Sessions.Add(session);
        return Ok("LoginResult", new { AccessToken = session.Token, session.Key, user.Forename, user.LastName, user.BusinessStreamCode });
    }

    static IResult Book(ServerState state, Session s, ClockRequest r)
    {
        var now = state.Now;
        var shift = r == null ? null : state.Shifts.FirstOrDefault(x => x.UserEmail == s.Email && x.ShiftId == r.ShiftID && x.SiteCode == r.SiteCode
            && (r.WeekEndingDate == null || ServerState.ToUK(r.WeekEndingDate.Value).Date == x.WeekEndingDate.Date));
        if (shift == null)
            return Fail("That shift could not be found.", "UnknownShift");

        switch (r.ClockType)
        {
            case 0:
                if (shift.Status != "SH")
                    return Fail("This shift cannot be started: it is not a scheduled shift.", "NotScheduled");
                var (open, close) = shift.PinInBefore is null or 0 && shift.PinInAfter is null or 0
                    ? (shift.StartTime, shift.EndTime)
                    : (shift.StartTime.AddSeconds(-(shift.PinInBefore ?? 0)), shift.StartTime.AddSeconds(shift.PinInAfter ?? 0));
                if (now < open || now > close || now >= shift.EndTime)
                    return Fail($"This shift can only be started between {ServerState.ToUK(open):HH:mm} and {ServerState.ToUK(close):HH:mm}.", "OutsideWindow");
                if (state.Shifts.Any(x => x.UserEmail == s.Email && x.Status == "IP"))
                    return Fail("Another shift is already in progress.", "ShiftInProgress");
                shift.Status = "IP";
                shift.BookedOnAt = now;
                shift.GPSLatitudeOn = r.Latitude;
                shift.GPSLongitudeOn = r.Longitude;
                shift.PositionAccuracyOn = r.PositionAccuracy;
                shift.BookOnImage = r.EvidenceImageURL;
                shift.InstoreBookOn = r.InStore;
                break;
            case 2:
                if (shift.Status != "IP")
                    return Fail("A check call can only be made on a shift in progress.", "NotInProgress");
                shift.CheckCalls.Add(new CheckCall { Time = now, Latitude = r.Latitude, Longitude = r.Longitude, PositionAccuracy = r.PositionAccuracy, EvidenceImageURL = r.EvidenceImageURL, InStore = r.InStore });
                break;
            case 1:
                if (shift.Status != "IP")
                    return Fail("This shift cannot be ended: it is not in progress.", "NotInProgress");
                shift.Status = "WU";
                shift.BookedOffAt = now;
                shift.GPSLatitudeOff = r.Latitude;
                shift.GPSLongitudeOff = r.Longitude;
                shift.PositionAccuracyOff = r.PositionAccuracy;
                shift.BookOffImage = r.EvidenceImageURL;
                shift.InstoreBookOff = r.InStore;
                shift.ShiftNote = r.BookOffShiftNote;
                shift.FeedbackScore = (int)r.BookOffFeedbackScore;
                shift.FeedbackComment = r.BookOffFeedbackComment;
                shift.ShiftEvidenceURLs = r.ShiftEvidenceURLs ?? Array.Empty<string>();
                break;
            default:
                return Fail($"Unknown clock type {r.ClockType}.", "BadClockType");
        }
        return Ok("ClockResult", new { Shift = shift });
    }

    static List<Shift> UserShifts(ServerState state, Session s, DateTimeOffset from, DateTimeOffset to) =>
        state.Shifts.Where(x => x.UserEmail == s.Email && x.StartTime <= to && x.EndTime >= from).OrderBy(x => x.StartTime).ToList();

    static List<Holiday> UserHolidays(ServerState state, Session s, DateTimeOffset from, DateTimeOffset to) =>
        state.Holidays.Where(h => h.UserEmail == s.Email && h.StartTime <= to && h.EndTime >= from).OrderBy(h => h.StartTime).ToList();

    static bool TryRange(string start, string end, out DateTimeOffset from, out DateTimeOffset to)
    {
        to = default;
        return DateTimeOffset.TryParse(start, out from) && DateTimeOffset.TryParse(end, out to) && from <= to;
    }

    public static long WorkedSeconds(Shift x) =>
        x.ReconciledHours ?? (x.BookedOnAt != null && x.BookedOffAt != null ? (long)(x.BookedOffAt.Value - x.BookedOnAt.Value).TotalSeconds : x.ScheduledHours ?? 0);

    static List<object> Summary(ServerState state, Session s, DateTimeOffset from, DateTimeOffset to)
    {
        var now = state.Now;
        var rows = new List<object>();
        for (var day = ServerState.ToUK(from).Date; day <= ServerState.ToUK(to).Date; day = day.AddDays(1))
        {
            var dayStart = ServerState.UKMidnight(day);
            var dayEnd = ServerState.UKMidnight(day.AddDays(1));
            var shifts = state.Shifts.Where(x => x.UserEmail == s.Email && ServerState.ToUK(x.StartTime).Date == day && x.Status is "SH" or "IP" or "WU" or "WR" or "WL").ToList();
            var worked = shifts.Where(x => x.IsCompleted).ToList();
            var holiday = state.Holidays.Where(h => h.UserEmail == s.Email && h.StartTime < dayEnd && h.EndTime > dayStart)
                .Sum(h => (long)((h.EndTime < dayEnd ? h.EndTime : dayEnd) - (h.StartTime > dayStart ? h.StartTime : dayStart)).TotalSeconds);
            rows.Add(new
            {
                Date = dayStart,
                ScheduledHours = shifts.Sum(x => x.ScheduledHours ?? 0),
                HoursWorked = worked.Sum(WorkedSeconds),
                Absence = shifts.Where(x => x.Status == "SH" && x.EndTime <= now).Sum(x => x.ScheduledHours ?? 0),
                Holiday = holiday,
                PayDay = day.DayOfWeek == DayOfWeek.Friday,
                EstimatedGrossPay = Math.Round(worked.Sum(x => WorkedSeconds(x) / 3600d * (x.PayRate ?? 0)), 2)
            });
        }
        return rows;
    }

    static string Sas(ServerState state)
    {
        var credential = new StorageSharedKeyCredential(DevAccountName, DevAccountKey);
        var container = new BlobContainerClient(new Uri(state.BlobContainerUrl), credential);
        container.CreateIfNotExists();
        var sas = new BlobSasBuilder
        {
            BlobContainerName = container.Name,
            Resource = "c",
            StartsOn = DateTimeOffset.UtcNow.AddMinutes(-5),
            ExpiresOn = DateTimeOffset.UtcNow.AddHours(2)
        };
        sas.SetPermissions(BlobContainerSasPermissions.Read | BlobContainerSasPermissions.Add | BlobContainerSasPermissions.Create | BlobContainerSasPermissions.Write | BlobContainerSasPermissions.List);
        return $"{container.Uri}?{sas.ToSasQueryParameters(credential)}";
    }

    static object ArticleJson(Article a) => new
    {
        type = "article",
        id = a.Id,
        attributes = new
        {
            id = a.Id,
            title = a.Title,
            summary = a.Summary,
            publishedDate = a.PublishedDate.ToString("o"),
            updatedDate = a.UpdatedDate.ToString("o"),
            imageUrl = a.ImageUrl,
            body = a.Body
        }
    };
}

public record LoginRequest(string UserCode, string Password, string Description);
public record LoginBody(LoginRequest LoginRequest);
public record PasswordRequest(string EmailID);
public record ForgottenPasswordBody(PasswordRequest PasswordRequest);
public record HolidayRequest(DateTimeOffset StartTime, DateTimeOffset EndTime, long? SiteCode);
public record HolidayBody(HolidayRequest HolidayRequest);
public record DuressRequest(double? Latitude = null, double? Longitude = null, long? DuressID = null, long? SiteCode = null);
public record DuressBody(DuressRequest DuressRequest);
public record ClockRequest(long SiteCode, DateTimeOffset? WeekEndingDate, long ShiftID, int ClockType, double? Latitude, double? Longitude,
    double? PositionAccuracy, string BookOffShiftNote, long BookOffFeedbackScore, string BookOffFeedbackComment, bool InStore,
    string EvidenceImageURL, string[] ShiftEvidenceURLs);
public record BookBody(ClockRequest ClockRequest);
