/*
 * Keeps extra data for one appointment, keyed by its unique id: a shift note, a feedback result
 * and check call times.
 */
using System;
using System.Collections.Generic;

namespace ValviRel.Mobile.Models.Common
{
    public class ExtraAppointmentData
    {
        private List<DateTimeOffset> checkCallTimes = new List<DateTimeOffset>();
        public ExtraAppointmentData(string appointmentId)
        {
            UniqueId = appointmentId;
            ShiftNote = string.Empty;
        }

        public string UniqueId { get; set; }
        public string ShiftNote { get; set; }
        public ViewModels.FeedbackModalViewModel.FeedbackResult Feedback { get; set; }

        public List<DateTimeOffset> CheckCallTimes
        {
            get => checkCallTimes;
            // The setter copies values into the existing list instead of replacing it, so held
            // references stay valid. A null value is ignored.
            set
            {
                if (value != null)
                {
                    checkCallTimes.Clear();
                    checkCallTimes.AddRange(value);
                }
            }
        }
    }
}
