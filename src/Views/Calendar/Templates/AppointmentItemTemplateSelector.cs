/*
 * Picks the scheduler template for each appointment: shift meetings get ShiftTemplate, holiday
 * meetings get HolidayTemplate, and all others get OtherTemplate.
 */
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Models.Request;
using ValviRel.Mobile.Models.Response;
using Syncfusion.Maui.Scheduler;
using System.Net.Http.Json;

namespace ValviRel.Mobile.Views.Calendar.Templates;

public class AppointmentItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate ShiftTemplate { get; set; }
    public DataTemplate HolidayTemplate { get; set; }
    public DataTemplate AbsenceTemplate { get; set; }
    public DataTemplate OtherTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {            
        // An item that is not a Meeting throws InvalidCastException here.
        var meeting = (Meeting)item;
           
        // Shift is checked first, so a meeting marked as both shift and holiday uses
        // ShiftTemplate.
        if (meeting.IsShift) return ShiftTemplate;
        if (meeting.IsHoliday)
        {                   
            return HolidayTemplate;
        }
        else return OtherTemplate;
    }
}
