/*
 * Sets up the shell and registers each detail page as a route named after its type. Code can then
 * navigate to a page with Shell navigation using nameof of that page.
 */
using ValviRel.Mobile.Views;
using ValviRel.Mobile.Views.Announcement;
using ValviRel.Mobile.Views.Calendar;
using ValviRel.Mobile.Views.Calendar.ShiftInProgress;
using ValviRel.Mobile.Views.FeedBack;
using ValviRel.Mobile.Views.LogTime;

namespace ValviRel.Mobile;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
        ///In App Navigation defined here
        Routing.RegisterRoute(nameof(ForgotPasswordPage), typeof(ForgotPasswordPage));
        // The route string is the type name, so the same nameof expression has to be used when
        // navigating, or the route will not match.
        Routing.RegisterRoute(nameof(DashBoardPage), typeof(DashBoardPage));
        Routing.RegisterRoute(nameof(StartShiftPage), typeof(StartShiftPage));
        Routing.RegisterRoute(nameof(RequestHolidayView), typeof(RequestHolidayView));
        Routing.RegisterRoute(nameof(ShiftInProgressPage), typeof(ShiftInProgressPage));
        Routing.RegisterRoute(nameof(ShiftOnSite), typeof(ShiftOnSite));
        Routing.RegisterRoute(nameof(FeedDetails), typeof(FeedDetails));
        Routing.RegisterRoute(nameof(ShiftDashBoardPage), typeof(ShiftDashBoardPage));
        Routing.RegisterRoute(nameof(FeedbackModalPage), typeof(FeedbackModalPage));
        Routing.RegisterRoute(nameof(ShiftNoteView), typeof(ShiftNoteView));
    }
}
