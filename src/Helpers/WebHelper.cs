/*
 * Holds the HTTP plumbing for the API. Endpoint addresses are built from the settable BaseAddress.
 * GET and JSON POST requests go through one shared HttpClient, with a bearer token, a Key header
 * and Accept-Language added when present. ParseResponseWrapperFromJSONAsync turns the response
 * task into an HttpResult. A 401 raises LogUserOut for subscribers, and failures of any kind are
 * captured in the result rather than thrown.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using ValviRel.Mobile.Models.Response;

namespace ValviRel.Mobile.Helpers;

public static class WebHelper
{
    /// <summary>
    /// One client serves all requests, so per-request headers are set on each message and never on
    /// the client.
    /// </summary>
    private static readonly HttpClient client = new HttpClient();

    public static event EventHandler LogUserOut;

    public static CultureInfo Culture { get; set; }

    /// <summary>
    /// JSON dates are read as DateTimeOffset, keeping their offsets. The same settings serialize
    /// request bodies and SecureStorageService's stored appointments.
    /// </summary>
    public static readonly JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
    {
        DateParseHandling = DateParseHandling.DateTimeOffset
    };

    /// <summary>
    /// Each URL property recomputes from BaseAddress, so a change takes effect on the next read.
    /// </summary>
    public static string BaseAddress { get; set; } = "http://127.0.0.1:5080/";

    public static string BlobContainerUrl { get; set; } = "http://127.0.0.1:10000/devstoreaccount1/shift-photos";

    /// <summary>
    /// Trailing slashes are trimmed so exactly one separator joins the parts. A base ending in "/"
    /// plus "api/login" gives the base, then "/api/login", with no doubled slash.
    /// </summary>
    private static string At(string path) => BaseAddress.TrimEnd('/') + "/" + path;

    public static string LoginUrl => At("api/login");
    public static string CalendarUrl => At("api/calendar");
    public static string ShiftUrl => At("api/shifts");
    public static string HolidayUrl => At("api/holidays");
    public static string CreateHolidayUrl => At("api/holidays/create");
    public static string BookUrl => At("api/book");
    public static string ForgottenPasswordUrl => At("api/forgottenpassword");
    public static string LogoutUrl => At("api/logout");
    public static string SiteInfoUrl => At("api/siteinfo");
    public static string DuressCallUrl => At("api/duress");
    public static string SummaryUrl => At("api/summary");
    public static string SASUrl => At("api/sas");
    public static string ArticlesUrl => At("api/articles");
    public static string WPPUrl => At("wpp");
    public static string WPPPaySlipsUrl => At("wpp/payslips");

    public static Task<HttpResponseMessage> GetAsync(string token, string key, string url,
        IEnumerable<KeyValuePair<string, string>> query, CancellationToken cancellationToken)
    {
        // Keys and values are escaped and appended after "?", or after "&" when the URL already
        // has a query. A null value becomes empty. For example, {name: "a b"} on the shifts URL
        // appends "?name=a%20b".
        if (query != null && query.Any())
        {
            url += (url.Contains('?') ? "&" : "?") + string.Join("&",
                query.Select(q => Uri.EscapeDataString(q.Key) + "=" + Uri.EscapeDataString(q.Value ?? "")));
        }

        return SendAsync(new HttpRequestMessage(HttpMethod.Get, url), token, key, cancellationToken);
    }

    public static Task<HttpResponseMessage> PostAsJSONAsync<TBody>(string token, string key, string url,
        TBody body, CancellationToken cancellationToken)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, url)
        {
            Content = new StringContent(JsonConvert.SerializeObject(body, jsonSerializerSettings), Encoding.UTF8, "application/json")
        };

        return SendAsync(request, token, key, cancellationToken);
    }

    private static Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, string token, string key,
        CancellationToken cancellationToken)
    {
        // Each header is added only for a non-blank value. An invariant culture has an empty name,
        // so it sends no Accept-Language.
        if (!string.IsNullOrWhiteSpace(token))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

        if (!string.IsNullOrWhiteSpace(key))
            request.Headers.Add("Key", key);

        if (!string.IsNullOrWhiteSpace(Culture?.Name))
            request.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(Culture.Name));

        return client.SendAsync(request, cancellationToken);
    }

    public static async Task<HttpResult<T>> ParseResponseWrapperFromJSONAsync<T>(this Task<HttpResponseMessage> request)
        where T : BaseResponseSet
    {
        var result = new HttpResult<T>();

        try
        {
            result.RawResponse = await request;

            // A 401 notifies subscribers first and then still fails through the non-success branch
            // below, so the result also carries an error.
            if (result.RawResponse.StatusCode == HttpStatusCode.Unauthorized)
                LogUserOut?.Invoke(null, EventArgs.Empty);

            if (!result.RawResponse.IsSuccessStatusCode)
                throw new HttpRequestException($"HTTP {(int)result.RawResponse.StatusCode} {result.RawResponse.ReasonPhrase}", null, result.RawResponse.StatusCode);

            var json = await result.RawResponse.Content.ReadAsStringAsync();
            // The body is parsed as a wrapper and only its ResultSet is kept. A JSON null body
            // leaves Response null and IsCompleted false.
            result.Response = JsonConvert.DeserializeObject<ResultSetWrapper<T>>(json, jsonSerializerSettings)?.ResultSet;
        }
        catch (Exception ex)
        {
            // Any exception, such as a network failure, token cancellation or bad JSON, is stored
            // instead of thrown, so callers check Error or IsCompleted.
            result.Error = ex;
        }

        return result;
    }
}
