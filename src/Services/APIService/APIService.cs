/*
 * Wraps the app's server calls and holds the signed-in session. Login posts the credentials
 * without a token. If the reply succeeds with a non-blank access token, it stores the token, key,
 * email and business stream in LoggedInAccount. Every other call reads that token and key and
 * passes them to WebHelper with a URL and either query pairs or a JSON body. Replies are parsed
 * into HttpResult wrappers, and any exception, including cancellation, comes back as a failed
 * result instead of being thrown. The session is cleared at each login attempt and whenever
 * WebHelper raises LogUserOut.
 */
using System.Globalization;
using System.Threading;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Models.Request;
using ValviRel.Mobile.Models.Response;

namespace ValviRel.Mobile.Services.APIService
{
  public class APIService : IAPIService
  {
    /// <summary>
    /// Backing field for Culture. The setter also copies the value into WebHelper's static Culture,
    /// so the two stay in step only when the value is set through the property.
    /// </summary>
    private CultureInfo _culture;

    /// <summary>
    /// Null when nobody is signed in. Only a successful LoginAsync sets it, and ClearSession resets
    /// it to null. Every other request sends its Token and Key, which are null when no session
    /// exists.
    /// </summary>
    public AccountToken? LoggedInAccount { get; set; }

    /// <summary>
    /// True only when an account is held, its token is non-blank and it has not expired. A stored
    /// but expired account counts as signed out without being cleared.
    /// </summary>
    public bool IsLoggedIn => LoggedInAccount != null
      && !string.IsNullOrWhiteSpace(LoggedInAccount.Token)
      && !LoggedInAccount.HasExpired;

    /// <summary>
    /// Lowercase status codes that CalendarAsync keeps. The set is filled once in the constructor
    /// and matched against the ToLowerInvariant form of each shift's status.
    /// </summary>
    private HashSet<string> allowedShiftStatus = new HashSet<string>();

    public APIService()
    {
      // LogUserOut is a static event, so every APIService instance subscribes and each one clears
      // its own session when it fires.
      WebHelper.LogUserOut += webHelper_LogUserOut;
      allowedShiftStatus.Add("sh");
      allowedShiftStatus.Add("wl");
      allowedShiftStatus.Add("wr");
      allowedShiftStatus.Add("wu");
      allowedShiftStatus.Add("ip");
    }

    public CultureInfo Culture
    {
      get => _culture;
      set
      {
        _culture = value;
        // WebHelper keeps its own culture, so the new value is pushed there on each set.
        WebHelper.Culture = value;
      }
    }

    public async Task<HttpResult<LoginResponseSet>> LoginAsync(
      string emailAddress,
      string password,
      string description,
      CancellationToken cancellationToken)
    {
      try
      {
        var request = new LoginRequestSet()
        {
          LoginRequest = new LoginRequestSet.Request()
          {
            UserCode = emailAddress,
            Password = password,
            Description = description
          }
        };
        // Token and key are null because the login request is sent before any session exists.
        var httpResult = await WebHelper.PostAsJSONAsync(
          null,
          null,
          WebHelper.LoginUrl,
          request,
          cancellationToken)
        .ParseResponseWrapperFromJSONAsync<LoginResponseSet>();
        var success = httpResult?.Response?.ResponseHeader?.Success == true;
        var token = httpResult?.Response?.LoginResult?.AccessToken;
        var key = httpResult?.Response?.LoginResult?.Key;
        // The session is cleared before the success checks, so a failed or rejected login also
        // drops any earlier session instead of keeping it.
        ClearSession();

        // A new account is stored only if the request completed, the response header reports
        // success and the token is non-blank. Otherwise LoggedInAccount stays null, and the caller
        // still receives httpResult to inspect.
        if (httpResult.IsCompleted && success && !string.IsNullOrWhiteSpace(token))
        {
          LoggedInAccount = new AccountToken(token, key, emailAddress, httpResult.Response.LoginResult.BusinessStream);
        }

        return httpResult;
      }
      catch (Exception ex)
      {
        // An exception also leaves no session, matching the failure path above.
        ClearSession();
        return HttpResult<LoginResponseSet>.FromException(ex);
      }
    }

    public async Task<HttpResult<CalendarResponseSet>> CalendarAsync(
      DateTimeOffset startTime,
      DateTimeOffset endTime,
      CalendarFilterBy filterBy,
      CancellationToken cancellationToken)
    {
      try
      {
        // Times are sent in the round-trip "o" format, which keeps the offset. The filter enum is
        // sent as its integer value.
        var httpResult = await WebHelper.GetAsync(
          LoggedInAccount?.Token,
          LoggedInAccount?.Key,
          WebHelper.CalendarUrl,
          new List<KeyValuePair<string, string>>
          {
            new KeyValuePair<string, string>("StartTime", startTime.ToString("o")),
            new KeyValuePair<string, string>("EndTime", endTime.ToString("o")),
            new KeyValuePair<string, string>("FilterBy", ((int)filterBy).ToString())
          },
          cancellationToken)
        .ParseResponseWrapperFromJSONAsync<CalendarResponseSet>();
        var shifts = httpResult?.Response?.CalendarResult?.Shifts;
        // Keeps only shifts whose lowercased status is in allowedShiftStatus, and drops any shift
        // with a null status. For example, a status of "SH" becomes "sh" and is kept, while a code
        // outside the set is removed. The filtered array replaces the one in the response.
        if (shifts != null)
          httpResult.Response.CalendarResult.Shifts = shifts.Where(s => (s.Status != null && allowedShiftStatus.Contains(s.Status.ToLowerInvariant()))).ToArray();

        return httpResult;
      }
      catch (Exception ex)
      {
        // Like every call here, a failure comes back as a result, so callers check the HttpResult
        // instead of catching exceptions.
        return HttpResult<CalendarResponseSet>.FromException(ex);
      }
    }

    public async Task<HttpResult<ShiftResponseSet>> ShiftsAsync(
      DateTimeOffset startTime,
      DateTimeOffset endTime,
      CancellationToken cancellationToken)
    {
      try
      {
        var httpResult = await WebHelper.GetAsync(
          LoggedInAccount?.Token,
          LoggedInAccount?.Key,
          WebHelper.ShiftUrl,
          new List<KeyValuePair<string, string>>
          {
            new KeyValuePair<string, string>("StartTime", startTime.ToString("o")),
            new KeyValuePair<string, string>("EndTime", endTime.ToString("o"))
          },
          cancellationToken)
        .ParseResponseWrapperFromJSONAsync<ShiftResponseSet>();
        
        return httpResult;
      }
      catch (Exception ex)
      {
        return HttpResult<ShiftResponseSet>.FromException(ex);
      }
    }

    public async Task<HttpResult<HolidayResponseSet>> HolidaysAsync(
      DateTimeOffset startTime,
      DateTimeOffset endTime,
      CancellationToken cancellationToken)
    {
      try
      {
        var httpResult = await WebHelper.GetAsync(
          LoggedInAccount?.Token,
          LoggedInAccount?.Key,
          WebHelper.HolidayUrl,
          new List<KeyValuePair<string, string>>
          {
            new KeyValuePair<string, string>("StartTime", startTime.ToString("o")),
            new KeyValuePair<string, string>("EndTime", endTime.ToString("o"))
          },
          cancellationToken)
        .ParseResponseWrapperFromJSONAsync<HolidayResponseSet>();

        return httpResult;
      }
      catch (Exception ex)
      {
        return HttpResult<HolidayResponseSet>.FromException(ex);
      }
    }

    public async Task<HttpResult<CreateHolidayResponseSet>> CreateHolidayAsync(
      DateTimeOffset startTime,
      DateTimeOffset endTime,
      long? siteCode,
      CancellationToken cancellationToken)
    {
      try
      {
        // A null siteCode is passed through as-is into the request body.
        var request = new CreateHolidayRequestSet()
        {
          HolidayRequest = new CreateHolidayRequestSet.Request()
          {
            StartTime = startTime,
            EndTime = endTime,
            SiteCode = siteCode,
          }
        };
        
        var httpResult = await WebHelper.PostAsJSONAsync(
          LoggedInAccount?.Token,
          LoggedInAccount?.Key,
          WebHelper.CreateHolidayUrl,
          request,
          cancellationToken)
        .ParseResponseWrapperFromJSONAsync<CreateHolidayResponseSet>();

        return httpResult;
      }
      catch (Exception ex)
      {
        return HttpResult<CreateHolidayResponseSet>.FromException(ex);
      }
    }
    
    /// <summary>
    /// The caller builds the whole request body, and it is posted unchanged with the session token
    /// and key.
    /// </summary>
    public async Task<HttpResult<BookResponseSet>> BookAsync(BookRequestSet request, CancellationToken cancellationToken)
    {
      try
      {
        var httpResult = await WebHelper.PostAsJSONAsync(
          LoggedInAccount?.Token,
          LoggedInAccount?.Key,
          WebHelper.BookUrl,
          request,
          cancellationToken)
        .ParseResponseWrapperFromJSONAsync<BookResponseSet>();

        return httpResult;
      }
      catch (Exception ex)
      {
        return HttpResult<BookResponseSet>.FromException(ex);
      }
    }

    public async Task<HttpResult<ForgottenPasswordResponseSet>> ForgottenPasswordAsync(
      string emailAddress,
      CancellationToken cancellationToken)
    {
      try
      {
        var request = new ForgottenPasswordRequestSet()
        {
          PasswordRequest = new ForgottenPasswordRequestSet.Request()
          {
            EmailID = emailAddress
          }
        };
        // Sends the current token and key if a session exists, and nulls if not.
        var httpResult = await WebHelper.PostAsJSONAsync(
          LoggedInAccount?.Token,
          LoggedInAccount?.Key,
          WebHelper.ForgottenPasswordUrl,
          request,
          cancellationToken)
        .ParseResponseWrapperFromJSONAsync<ForgottenPasswordResponseSet>();

        return httpResult;
      }
      catch (Exception ex)
      {
        return HttpResult<ForgottenPasswordResponseSet>.FromException(ex);
      }
    }

    /// <summary>
    /// Posts an empty request with the current session's token and key. LoggedInAccount is not
    /// changed here; only ClearSession resets it.
    /// </summary>
    public async Task<HttpResult<LogoutResponseSet>> LogoutAsync(CancellationToken cancellationToken)
    {
      try
      {
        var request = new LogoutRequestSet();
        
        var httpResult = await WebHelper.PostAsJSONAsync(
          LoggedInAccount?.Token,
          LoggedInAccount?.Key,
          WebHelper.LogoutUrl,
          request,
          cancellationToken)
        .ParseResponseWrapperFromJSONAsync<LogoutResponseSet>();

        return httpResult;
      }
      catch (Exception ex)
      {
        return HttpResult<LogoutResponseSet>.FromException(ex);
      }
    }
    
    public async Task<HttpResult<SiteInfoResponseSet>> SiteInfoAsync(
      long siteCode,
      CancellationToken cancellationToken)
    {
      try
      {        
        // The site code is the only query pair.
        var httpResult = await WebHelper.GetAsync(
          LoggedInAccount?.Token,
          LoggedInAccount?.Key,
          WebHelper.SiteInfoUrl,
          new List<KeyValuePair<string, string>>
          {
            new KeyValuePair<string, string>("SiteCode", siteCode.ToString())
          },
          cancellationToken)
        .ParseResponseWrapperFromJSONAsync<SiteInfoResponseSet>();

        return httpResult;
      }
      catch (Exception ex)
      {
        return HttpResult<SiteInfoResponseSet>.FromException(ex);
      }
    }

    public async Task<HttpResult<DuressCallResponseSet>> DuressCallAsync(
      double? latitude,
      double? longitude,
      long? duressID,
      long? siteCode,
      CancellationToken cancellationToken)
    {
      try
      {
        var request = new DuressCallRequestSet()
        {
          DuressRequest = new DuressCallRequestSet.Request()
          {
            Latitude = latitude,
            Longitude = longitude,
            DuressID = duressID,
            SiteCode = siteCode
          }
        };
        
        var httpResult = await WebHelper.PostAsJSONAsync(
          LoggedInAccount?.Token,
          LoggedInAccount?.Key,
          WebHelper.DuressCallUrl,
          request,
          cancellationToken)
        .ParseResponseWrapperFromJSONAsync<DuressCallResponseSet>();        

        return httpResult;
      }
      catch (Exception ex)
      {
        return HttpResult<DuressCallResponseSet>.FromException(ex);
      }
    }
    
    public async Task<HttpResult<SummaryResponseSet>> SummaryAsync(
      DateTimeOffset startTime,
      DateTimeOffset endTime,
      CancellationToken cancellationToken)
    {
      try
      {
        // This endpoint's query keys are StartDate and EndDate, unlike the StartTime and EndTime
        // used by the calendar, shift and holiday calls.
        var httpResult = await WebHelper.GetAsync(
          LoggedInAccount?.Token,
          LoggedInAccount?.Key,
          WebHelper.SummaryUrl,
          new List<KeyValuePair<string, string>>
          {
            new KeyValuePair<string, string>("StartDate", startTime.ToString("o")),
            new KeyValuePair<string, string>("EndDate", endTime.ToString("o"))
          },
          cancellationToken)
        .ParseResponseWrapperFromJSONAsync<SummaryResponseSet>();

        return httpResult;
      }
      catch (Exception ex)
      {
        return HttpResult<SummaryResponseSet>.FromException(ex);
      }
    }

    public async Task<HttpResult<SASResponse>> GetSasAsync(CancellationToken cancellationToken)
    {
      try
      {
        // Reads the raw response instead of a parsed wrapper, because the body is the token text
        // itself. The using declaration disposes the response when the method returns.
        using var httpResult = await WebHelper.GetAsync(
          LoggedInAccount?.Token,
          LoggedInAccount?.Key,
          WebHelper.SASUrl,
          null,
          cancellationToken);
        // A non-success status code throws here, and the catch turns it into a failed result.
        httpResult.EnsureSuccessStatusCode();
        
        var sasToken = await httpResult.Content.ReadAsStringAsync();
        // An empty or whitespace body is treated as a failure and also ends in the catch.
        if (string.IsNullOrWhiteSpace(sasToken))
        {
          throw new Exception("Failed to get the SAS token");
        }

        var index = sasToken.IndexOf("?");
        if (index > 0)
        {
          sasToken = sasToken.Substring(index, sasToken.Length - index);
        }
        else if (index < 0)
        {
          sasToken = "?" + sasToken;
        }

        // Only Response is set on this success result.
        return new HttpResult<SASResponse>()
        {
          Response = new SASResponse()
          {
            SasToken = sasToken
          }
        };
      }
      catch (Exception ex)
      {
        return HttpResult<SASResponse>.FromException(ex);
      }
    }

    /// <summary>
    /// Handler for WebHelper.LogUserOut that ends the session locally.
    /// </summary>
    private void webHelper_LogUserOut(object sender, EventArgs e)
    {
      ClearSession();
    }

    private void ClearSession()
    {
      LoggedInAccount = null;
    }
  }
}
