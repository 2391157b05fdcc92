// Stand-in for the real backend: the server's in-memory state, loaded from seed.json.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValviRel.StandIn.Server;

public class User
{
    public string Email { get; set; }
    public string PasswordHash { get; set; }
    public string Forename { get; set; }
    public string LastName { get; set; }
    public string BusinessStreamCode { get; set; }
    public double PayRate { get; set; }
}

public class Site
{
    public long SiteCode { get; set; }
    public string WBSNumber { get; set; }
    public string SiteName { get; set; }
    public string Premise { get; set; }
    public string AddressLine1 { get; set; }
    public string AddressLine2 { get; set; }
    public string Town { get; set; }
    public string County { get; set; }
    public string PostCode { get; set; }
    public string OpAreaManagerName { get; set; }
    public string OpAreaManagerEmail { get; set; }
    public string OpAreaManagerPhone { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public double? LatLongRadius { get; set; }
    public string ControlRoomNumber { get; set; }
}

public class CheckCall
{
    public DateTimeOffset Time { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public double? PositionAccuracy { get; set; }
    public string EvidenceImageURL { get; set; }
    public bool InStore { get; set; }
}

public class Shift
{
    [JsonIgnore] public string UserEmail { get; set; }
    [JsonIgnore] public DateTimeOffset? BookedOnAt { get; set; }
    [JsonIgnore] public DateTimeOffset? BookedOffAt { get; set; }
    [JsonIgnore] public List<CheckCall> CheckCalls { get; } = new();
    public long? ShiftId { get; set; }
    public long SiteCode { get; set; }
    public DateTimeOffset StartTime { get; set; }
    public DateTimeOffset EndTime { get; set; }
    public DateTimeOffset WeekEndingDate { get; set; }
    public string Status { get; set; }
    public long? PinInBefore { get; set; }
    public long? PinInAfter { get; set; }
    public long? ScheduledHours { get; set; }
    public long? ReconciledHours { get; set; }
    public string Role { get; set; }
    public string Manager { get; set; }
    public DateTimeOffset? ReconciledBookedOnTime { get; set; }
    public DateTimeOffset? ReconciledBookedOffTime { get; set; }
    public double? PayRate { get; set; }
    public string WBSNumber { get; set; }
    public string ShiftNote { get; set; }
    public string FeedbackComment { get; set; }
    public int FeedbackScore { get; set; }
    public double? GPSLatitudeOn { get; set; }
    public double? GPSLongitudeOn { get; set; }
    public double? PositionAccuracyOn { get; set; }
    public string BookOnImage { get; set; }
    public bool InstoreBookOn { get; set; }
    public double? GPSLatitudeOff { get; set; }
    public double? GPSLongitudeOff { get; set; }
    public double? PositionAccuracyOff { get; set; }
    public string BookOffImage { get; set; }
    public bool InstoreBookOff { get; set; }
    public string[] ShiftEvidenceURLs { get; set; }
    public bool BookOffRequired { get; set; }
    public bool IsSecurityUser { get; set; }

    [JsonIgnore] public bool IsCompleted => Status is "WU" or "WR" or "WL";
}

public class Holiday
{
    [JsonIgnore] public string UserEmail { get; set; }
    [JsonIgnore] public long? SiteCode { get; set; }
    public DateTimeOffset StartTime { get; set; }
    public DateTimeOffset EndTime { get; set; }
    public string Status { get; set; }
}

public class DuressAlert
{
    public long DuressID { get; set; }
    public string UserEmail { get; set; }
    public long SiteCode { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public List<CheckCall> Positions { get; } = new();
}

public record ForgottenPasswordRequest(string Email, DateTimeOffset RequestedAt);

public class Session
{
    public string Token { get; set; }
    public string Key { get; set; }
    public string Email { get; set; }
    public string Description { get; set; }
    public DateTimeOffset IssuedAt { get; set; }
    public DateTimeOffset ExpiresAt { get; set; }
}

public class Article
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string Summary { get; set; }
    public string Body { get; set; }
    public string ImageUrl { get; set; }
    public DateTimeOffset PublishedDate { get; set; }
    public DateTimeOffset UpdatedDate { get; set; }
}

public class ServerState
{
    public static readonly TimeZoneInfo UK = TimeZoneInfo.FindSystemTimeZoneById("Europe/London");

    public List<User> Users { get; } = new();
    public List<Site> Sites { get; } = new();
    public List<Shift> Shifts { get; } = new();
    public List<Holiday> Holidays { get; } = new();
    public List<Article> Articles { get; } = new();
    public List<DuressAlert> DuressAlerts { get; } = new();
    public List<ForgottenPasswordRequest> ForgottenPasswordRequests { get; } = new();
    public List<Session> Sessions { get; } = new();
    public HashSet<string> RevokedTokens { get; } = new();
    public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(12);
    public string BlobContainerUrl { get; set; } = "http://127.0.0.1:10000/devstoreaccount1/shift-photos";
    public Func<DateTimeOffset> Clock { get; set; } = () => DateTimeOffset.UtcNow;

    public DateTimeOffset Now => Clock();

    public static DateTimeOffset ToUK(DateTimeOffset t) => TimeZoneInfo.ConvertTime(t, UK);

    public static DateTimeOffset UKMidnight(DateTime date) => new(date.Date, UK.GetUtcOffset(date.Date));

    public static DateTimeOffset WeekEnding(DateTimeOffset start)
    {
        var day = ToUK(start).Date;
        return UKMidnight(day.AddDays((7 - (int)day.DayOfWeek) % 7));
    }

    public Site FindSite(long code) => Sites.FirstOrDefault(s => s.SiteCode == code);

    public User FindUser(string email) => Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    public void LoadSeed(string path)
    {
        using var doc = JsonDocument.Parse(File.ReadAllText(path));
        var root = doc.RootElement;
        var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        var now = Now;
        var today = ToUK(now).Date;

        Users.AddRange(root.GetProperty("Users").Deserialize<List<User>>(opts));
        Sites.AddRange(root.GetProperty("Sites").Deserialize<List<Site>>(opts));

        foreach (var s in root.GetProperty("Shifts").EnumerateArray())
        {
            var start = ToUK(now.AddDays(Int(s, "StartDays")).AddMinutes(Int(s, "StartMinutes")));
            start = start.AddTicks(-(start.Ticks % TimeSpan.TicksPerMinute));
            var length = TimeSpan.FromMinutes(Int(s, "LengthMinutes"));
            var user = FindUser(s.GetProperty("User").GetString());
            var siteCode = s.GetProperty("SiteCode").GetInt64();
            var shift = new Shift
            {
                ShiftId = s.GetProperty("ShiftId").GetInt64(),
                UserEmail = user.Email,
                SiteCode = siteCode,
                WBSNumber = FindSite(siteCode)?.WBSNumber,
                StartTime = start,
                EndTime = start + length,
                WeekEndingDate = WeekEnding(start),
                Status = s.GetProperty("Status").GetString(),
                PinInBefore = Int(s, "PinInBefore"),
                PinInAfter = Int(s, "PinInAfter"),
                ScheduledHours = (long)length.TotalSeconds,
                Role = Str(s, "Role"),
                Manager = Str(s, "Manager"),
                PayRate = user.PayRate,
                BookOffRequired = !s.TryGetProperty("BookOffRequired", out var b) || b.GetBoolean(),
                IsSecurityUser = user.BusinessStreamCode == "SC",
                ShiftEvidenceURLs = Array.Empty<string>()
            };
            if (shift.Status is "IP" or "WU" or "WR" or "WL")
                shift.BookedOnAt = shift.StartTime;
            if (shift.IsCompleted)
                shift.BookedOffAt = shift.EndTime;
            if (shift.Status == "WR")
            {
                shift.ReconciledBookedOnTime = shift.StartTime;
                shift.ReconciledBookedOffTime = shift.EndTime;
                shift.ReconciledHours = shift.ScheduledHours;
            }
            Shifts.Add(shift);
        }

        foreach (var h in root.GetProperty("Holidays").EnumerateArray())
        {
            var first = today.AddDays(Int(h, "StartDays"));
            Holidays.Add(new Holiday
            {
                UserEmail = FindUser(h.GetProperty("User").GetString()).Email,
                StartTime = UKMidnight(first),
                EndTime = UKMidnight(first.AddDays(Int(h, "Days"))),
                Status = h.GetProperty("Status").GetString()
            });
        }

        foreach (var a in root.GetProperty("Articles").EnumerateArray())
        {
            var published = now.AddDays(-Int(a, "PublishedDaysAgo"));
            Articles.Add(new Article
            {
                Id = Str(a, "Id"),
                Title = Str(a, "Title"),
                Summary = Str(a, "Summary"),
                Body = Str(a, "Body"),
                ImageUrl = Str(a, "ImageUrl"),
                PublishedDate = published,
                UpdatedDate = published
            });
        }
    }

    static int Int(JsonElement e, string name) => e.TryGetProperty(name, out var v) ? v.GetInt32() : 0;

    static string Str(JsonElement e, string name) => e.TryGetProperty(name, out var v) ? v.GetString() : null;
}
