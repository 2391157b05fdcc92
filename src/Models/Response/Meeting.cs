/*
 * Display model for one calendar entry. It holds the entry's time span, address and shift text,
 * colours, time zones and recurrence data, plus the common Appointment it relates to. The four
 * flags at the end can be set only from code in the same assembly, while every other property is
 * publicly settable.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.ObjectModel;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace ValviRel.Mobile.Models.Response;

public class Meeting
{
    #region Properties

    /// <summary>
    /// From and To are plain DateTime values. The zone properties below are separate and optional,
    /// and nothing here ties them together.
    /// </summary>
    public DateTime From { get; set; }

    public DateTime To { get; set; }

    public bool IsAllDay { get; set; }

    public string EventName { get; set; }

    public string AddressLine1 { get; set; }

    public string AddressLine2 { get; set; }

    public string PostCode { get; set; }

    public string Status { get; set; }

    public string ShiftHours { get; set; }

    public string Duration { get; set; }

    public string Notes { get; set; }

    public TimeZoneInfo StartTimeZone { get; set; }

    public TimeZoneInfo EndTimeZone { get; set; }

    public Brush Background { get; set; }

    public Microsoft.Maui.Graphics.Color TextColor { get; set; }

    public Microsoft.Maui.Graphics.Color IndicatorColour { get; set; }

    /// <summary>
    /// RecurrenceId and Id are typed as object, so any identifier type can be stored.
    /// </summary>
    public object RecurrenceId { get; set; }

    public object Id { get; set; }

    public string RecurrenceRule { get; set; }

    public ObservableCollection<DateTime> RecurrenceExceptions { get; set; }

    /// <summary>
    /// Nothing in this class keeps the display fields in step with this appointment.
    /// </summary>
    public Common.Appointment Appointment { get; set; }

    /// <summary>
    /// The internal setters keep code outside the assembly from changing these flags.
    /// </summary>
    public bool ShowShiftHours { get; internal set; }

    public bool ShowControlRoomNumber { get; internal set; }

    public bool IsShift { get; internal set; }

    public bool IsHoliday { get; internal set; }

    #endregion Properties
}
