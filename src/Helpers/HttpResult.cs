/*
 * Holds the outcome of one API call: any exception, the raw HTTP response and the parsed response
 * set. The generic subclass stores a typed Response and passes it to the base through
 * BaseResponse, so code holding the non-generic type still sees it.
 */
using ValviRel.Mobile.Models.Response;

namespace ValviRel.Mobile.Helpers;

public class HttpResult
{
    public Exception Error { get; set; }

    public HttpResponseMessage RawResponse { get; set; }

    public BaseResponseSet Response => BaseResponse;

    protected virtual BaseResponseSet BaseResponse => null;

    /// <summary>
    /// This is true only when there is no error and a parsed response. ResponseHeaderSuccess also
    /// needs the server's header to report success.
    /// </summary>
    public bool IsCompleted => Error == null && Response != null;

    public bool ResponseHeaderSuccess => Response?.ResponseHeader?.Success == true;
}

public class HttpResult<T> : HttpResult where T : BaseResponseSet
{
    public new T Response { get; set; }

    protected override BaseResponseSet BaseResponse => Response;

    public static HttpResult<T> FromException(Exception ex) => new HttpResult<T> { Error = ex };
}
