/*
 * Wraps a non-null Appointment for display, exposing its shift and holiday flags and its start and
 * end times. UpdateAppointment swaps the wrapped value and signals every property to refresh.
 */
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.ViewModels.Base;
using System;

namespace ValviRel.Mobile.ViewModels
{
    public abstract class AppointmentItemViewModel : BaseViewModel
    {
        public Appointment Appointment { get; private set; }
        public AppointmentItemViewModel(Appointment appointment)
        {
            Appointment = appointment ?? throw new ArgumentNullException(nameof(appointment));
        }

        public void UpdateAppointment(Appointment appointment)
        {
            this.Appointment = appointment;
            OnPropertyChanged(string.Empty); // all properties, as they read Appointment
        }

        public bool IsShift => Appointment.IsShift;
        public bool IsHoliday => Appointment.IsHoliday;
        public DateTime StartDate => Appointment.StartTime.DateTime;
        public DateTime EndDate
        {
            get
            {
                // Reuses EndTime's clock ticks with a zero offset, so Hour below is the wall-clock
                // hour whatever EndTime's own offset is.
                var endDate = new DateTimeOffset(Appointment.EndTime.Ticks,new TimeSpan(0,0,0));

                // A midnight end after year 2000 is pulled back one second, e.g. 2024-05-02 00:00
                // becomes 2024-05-01 23:59:59, which keeps it on the previous day.
                if (endDate.Hour == 0 && endDate.Year > 2000)
                {
                    endDate = endDate.AddSeconds(-1);
                }

                if (endDate.DateTime < StartDate)
                {
                    throw new Exception("Appointment end date is before start date");
                }

                return endDate.DateTime;
            }
        }
    }
}
