/*
 * Checks the helper rules without starting the app: email and password validation messages, UK
 * offsets across daylight saving, JSON round trips of shift times, and token expiry.
 */
using System.IdentityModel.Tokens.Jwt;
using Newtonsoft.Json;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Resources;
using Xunit;

namespace ValviRel.Mobile.Tests;

public class HelperRuleTests
{
    [Theory]
    [InlineData("", nameof(CoreStringResources.Validation_Email_Required))]
    [InlineData("guard.example.com", nameof(CoreStringResources.Validation_Email_RequiredAtSymbol))]
    [InlineData("guard@examplecom", nameof(CoreStringResources.Validation_Email_Invalid))]
    [InlineData("guard@", nameof(CoreStringResources.Validation_Email_Invalid))]
    [InlineData("guard(at)example.com", null)]
    [InlineData("guard@example.com", null)]
    public void EmailRules(string email, string expectedKey)
    {
        // A null key means the email is accepted and ValidateEmail returns null. Otherwise the
        // expected text is looked up by resource name, so "guard(at)example.com" is expected to
        // pass while "guard@" is not.
        var expected = expectedKey == null ? null : CoreStringResources.ResourceManager.GetString(expectedKey);
        Assert.Equal(expected, new ValidationHelper().ValidateEmail(email));
        // Guards against a missing resource: a null lookup would make the Equal check pass against
        // a null result for the wrong reason.
        Assert.True(expectedKey == null || !string.IsNullOrWhiteSpace(expected));
    }

    [Fact]
    public void PasswordIsRequired()
    {
        Assert.Equal(CoreStringResources.Login_Validation_Password_Required, new ValidationHelper().ValidatePassword(""));
        Assert.False(string.IsNullOrWhiteSpace(CoreStringResources.Login_Validation_Password_Required));
        Assert.Null(new ValidationHelper().ValidatePassword("secret"));
    }

    [Fact]
    public void UkTimesFollowDaylightSaving()
    {
        // Summer dates carry a +01:00 offset and winter dates a zero offset.
        Assert.Equal(TimeSpan.FromHours(1), DateTimeHelpers.GetUKDateTime(2026, 7, 1, 9).Offset);
        Assert.Equal(TimeSpan.Zero, DateTimeHelpers.GetUKDateTime(2026, 1, 1, 9).Offset);
        // 08:00 UTC on a summer day converts to 09:00 at +01:00.
        var summer = DateTimeHelpers.GetUKDateTime(new DateTimeOffset(2026, 7, 1, 8, 0, 0, TimeSpan.Zero));
        Assert.Equal((9, TimeSpan.FromHours(1)), (summer.Hour, summer.Offset));
    }

    [Fact]
    public void ShiftTimesRoundTripThroughJson()
    {
        var start = new DateTimeOffset(2026, 12, 18, 21, 30, 0, TimeSpan.FromHours(1));
        var json = JsonConvert.SerializeObject(new Shift { StartTime = start, EndTime = start.AddHours(8), Status = "SH" });
        Assert.Contains("2026-12-18T21:30:00+01:00", json);

        // DateParseHandling.DateTimeOffset keeps the +01:00 offset instead of reading the text as
        // a DateTime. A field absent from the JSON stays null.
        var shift = JsonConvert.DeserializeObject<Shift>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.DateTimeOffset });
        Assert.Equal(start, (DateTimeOffset)shift.StartTime);
        Assert.Equal(start.AddHours(8), (DateTimeOffset)shift.EndTime);
        Assert.Null(shift.WeekEndingDate);

        // With DateParseHandling.None the reader hands the raw string on, so this checks that
        // Shift converts text to a DateTimeOffset itself.
        var fromString = JsonConvert.DeserializeObject<Shift>("{\"StartTime\":\"2026-12-18T21:30:00+01:00\"}", new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        Assert.Equal(start, (DateTimeOffset)fromString.StartTime);
    }

    [Theory]
    [InlineData(-3, true)]
    [InlineData(0, false)]
    public void TokenExpiresAfterItsLifetime(int hoursSinceIssued, bool expired)
    {
        // expires_in 7200 is two hours. A token issued three hours ago has expired; one issued now
        // has not.
        var payload = new JwtPayload
        {
            ["expires_in"] = 7200,
            ["issued_at"] = DateTime.UtcNow.AddHours(hoursSinceIssued).ToString("o")
        };
        var token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(new JwtHeader(), payload));
        Assert.Equal(expired, new AccountToken(token, "key", "a@b.c", default).HasExpired);
    }
}
