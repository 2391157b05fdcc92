/*
 * Turns a failed HTTP call into one user-facing message, and provides simple enums used by
 * callers. HttpErrorMessage tries the server's own error description first, then a message chosen
 * from the HTTP status code, then a message chosen from the caught exception, and finally a
 * generic connection failure. Each later step runs only while the message is still blank.
 * GetExceptionMessage holds the exception-to-text rules and receives a short noun, picked from the
 * module, that names the operation in the data-retrieval message.
 */
using ValviRel.Mobile.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;

namespace ValviRel.Mobile.Helpers
{
    public class ErrorMessageHelper
    {
        /// <summary>
        /// Returns the server description when it is non-blank. Otherwise the status, exception and
        /// fallback checks below each fill the message only if it is still blank, so the earliest
        /// match wins. The result can be an empty string, for example a 404 with no exception. It
        /// can be null when an exception matches no category in GetExceptionMessage.
        /// </summary>
        public string HttpErrorMessage<T>(HttpResult httpResult, ModuleType moduleType)
        {
            var errorMessage = httpResult?.Response?.ResponseHeader?.ErrorDescription ?? string.Empty;

            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                // Only 401 and 500/502 are mapped here; any other status leaves the message blank
                // for the exception checks.
                if (httpResult?.RawResponse != null)
                {
                    switch (httpResult?.RawResponse?.StatusCode)
                    {
                        case System.Net.HttpStatusCode.Unauthorized:
                            errorMessage = CoreStringResources.Unauthorized;
                            break;
                        case System.Net.HttpStatusCode.InternalServerError:
                        case System.Net.HttpStatusCode.BadGateway:
                            errorMessage = CoreStringResources.ServerNotReachable;
                            break;
                    }
                }

                // The module only chooses the noun passed on, such as "book request" for Book.
                // ModuleType.None has no case and leaves the message blank.
                if (httpResult?.Error != null && string.IsNullOrWhiteSpace(errorMessage))
                {
                    switch (moduleType)
                    {
                        case ModuleType.Login:
                            errorMessage = GetExceptionMessage(httpResult.Error, "login");
                            break;
                        case ModuleType.Siteinfo:
                            errorMessage = GetExceptionMessage(httpResult.Error, "siteInfo");
                            break;
                        case ModuleType.Calendar:
                            errorMessage = GetExceptionMessage(httpResult.Error, "calendar");
                            break;
                        case ModuleType.Shift:
                            errorMessage = GetExceptionMessage(httpResult.Error, "shift");
                            break;
                        case ModuleType.Holiday:
                            errorMessage = GetExceptionMessage(httpResult.Error, "holiday");
                            break;
                        case ModuleType.Book:
                            errorMessage = GetExceptionMessage(httpResult.Error, "book request");
                            break;
                        case ModuleType.Register:
                            errorMessage = GetExceptionMessage(httpResult.Error, "register");
                            break;
                        case ModuleType.ForgotPass:
                            errorMessage = GetExceptionMessage(httpResult.Error, "forgot password");
                            break;
                        case ModuleType.Logout:
                            errorMessage = GetExceptionMessage(httpResult.Error, "logout");
                            break;
                        case ModuleType.Durress:
                            errorMessage = GetExceptionMessage(httpResult.Error, "duress");
                            break;
                        case ModuleType.Summary:
                            errorMessage = GetExceptionMessage(httpResult.Error, "summary");
                            break;

                    }
                }

                // Reached when there was neither a response nor an exception, meaning the request
                // produced nothing at all.
                if (httpResult?.Error == null && httpResult?.RawResponse == null && string.IsNullOrWhiteSpace(errorMessage))
                {
                    errorMessage = CoreStringResources.Failed_To_Connect_To_Server;
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// Checks are tried in order: JSON failures become a retrieval message naming the input,
        /// HTTP request failures a connection message, cancellations a cancelled message. Last, any
        /// exception whose message contains "timeout" in any letter case becomes a timeout message.
        /// </summary>
        private string GetExceptionMessage(Exception ex, string input)
        {
            if (ex is JsonException)
            {
                return string.Format(CoreStringResources.FailedtoRetrieveData, input);
            }
            else if (ex is HttpRequestException)
            {
                return CoreStringResources.Failed_To_Connect_To_Server;
            }
            else if (ex is OperationCanceledException)
            {
                return CoreStringResources.OperationCancelledMessage;
            }

            else if (ex.Message.ToLower().Contains("timeout"))
            {
                return CoreStringResources.Timeout;
            }

            // Null when nothing matched; HttpErrorMessage returns this null unchanged.
            return null;
        }

        public enum ExceptionType
        {
            JsonException = 0,
            NullReferenceException = 1,
        }

        /// <summary>
        /// Passed to HttpErrorMessage to pick the noun for exception messages; None maps to no
        /// noun.
        /// </summary>
        public enum ModuleType
        {
            None = 0,
            Login = 1,
            Siteinfo = 2,
            Calendar = 3,
            Shift = 4,
            Holiday = 5,
            Book = 6,
            Register = 7,
            ForgotPass = 8,
            Logout = 9,
            Durress = 10,
            Summary = 11
        }
    }
}
