/*
 * Reports an exception to Firebase Crashlytics.
 */
using System;

namespace ValviRel.Mobile.Services.Firebase;
public interface IFirebaseCrashlyticsService
{
    void Log(Exception ex);
}
