/*
 * Holds notification settings: shift start and end alert prefixes, 15-minute warnings before
 * booking on and off, five future shift-start notifications, and a starting number of 1000.
 */
using System;

namespace ValviRel.Mobile.Constants
{
    public static class NotificationConstants
    {
        public static readonly string ShiftStartPrefix = "ShiftStartAlert";
        public static readonly string ShiftEndPrefix = "ShiftEndAlert";


        public static readonly TimeSpan BookOnAdvancedWarningTime = TimeSpan.FromMinutes(15);
        public static readonly TimeSpan BookOffAdvancedWarningTime = TimeSpan.FromMinutes(15);

        public static readonly int FutureStartShiftNotificationCount = 5;

        public static readonly int StartId = 1000;

    }
}
