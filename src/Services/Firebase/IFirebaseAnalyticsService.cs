/*
 * Logs analytics events. The single-value overload defaults to a screen_view event with a
 * screen_name parameter.
 */
using System.Collections.Generic;

namespace ValviRel.Mobile.Services.Firebase;
public interface IFirebaseAnalyticsService
{
    void Log(string value, string eventName = "screen_view", string paramName = "screen_name");
    void Log(string eventName, IDictionary<string, string> parameters);
}
