using System;
using System.Globalization;

namespace ValviRel.Mobile.Constants
{
    /// <summary>
    /// Timing, location and culture settings shared across the app. All members are static, so an
    /// instance holds nothing.
    /// </summary>
    public class BehaviourConstants
    {


        public BehaviourConstants()
        {
        }

        /// <summary>
        /// How frequently to check for shift updates when is away
        /// </summary>
        public static readonly TimeSpan iOSBackgroundFetchInterval = TimeSpan.FromMinutes(30);

        /// <summary>
        /// The time to auto book off if a shift is left in-progress overnight
        /// </summary>
        public static readonly TimeSpan AutoBookOffTime = TimeSpan.FromHours(14);


        /// <summary>
        /// How frequently to check for incoming appointments
        /// </summary>
        public static readonly TimeSpan AppointmentUpdatePeriod = TimeSpan.FromMinutes(5);

        /// <summary>
        /// When fetching data, this is the furthest back we'll go
        /// </summary>
        public static readonly DateTimeOffset OldestAppointmentDate = DateTimeOffset.Now.AddMonths(-6);


        /// <summary>
        /// When fetching data, this is the furthest forward we'll go
        /// </summary>
        public static readonly DateTimeOffset NewestAppointmentDate = DateTimeOffset.Now.AddMonths(6);

        /// <summary>
        /// When fetching old data (rather than near-future data), this is the 
        /// furthest past we'll go.
        /// </summary>
        public static readonly DateTimeOffset HistoricDataCutoff = DateTimeOffset.Now.AddDays(-7);


        public static readonly TimeSpan LoginFeedbackCooldown = TimeSpan.FromDays(4);

        public static readonly TimeSpan GPSPositionValidityPeriod = TimeSpan.FromSeconds(60);

        public static readonly int RequiredGPSAccuracy = 100;


        public static readonly TimeSpan GeofenceBookoffShiftEndWindow = TimeSpan.FromMinutes(30);
        /// <summary>
        /// Unsigned, so the radius can never be negative.
        /// </summary>
        public static readonly uint EndShiftGeoFenceRadius = 500;



        /// <summary>
        /// Fixed en-GB culture, independent of the device's current culture.
        /// </summary>
        public static readonly CultureInfo GBCulture = new CultureInfo("en-GB");


        public static readonly TimeSpan AppOpen_DataRefereshInterval = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Checks run every minute, five times as often as the five-minute data refresh above.
        /// </summary>
        public static readonly TimeSpan AppOpen_InProgressCheckInterval = TimeSpan.FromMinutes(1);

        public static readonly TimeSpan ToastDuration = TimeSpan.FromSeconds(10);



        /// <summary>
        /// Culture names in language-region form. ar-SA is right-to-left, so layouts must work in
        /// both directions.
        /// </summary>
        public static readonly String[] SupportedCultures = new string[]
        {
            "en-GB",
            "pl-PL",
            "fr-FR",            
            "it-IT",
            "de-DE",
            "ar-SA",
        };




    }
}
