/*
 * Registers the app's pages and their view models with the MAUI dependency container as transient
 * services, so each resolution creates a fresh instance and none is shared between navigations.
 * RegisterViews is an extension on MauiAppBuilder that returns the same builder, so it can be
 * chained during app start-up.
 */
using ValviRel.Mobile.ViewModels;
using ValviRel.Mobile.ViewModels.Annoucement;
using ValviRel.Mobile.ViewModels.Items;
using ValviRel.Mobile.Views;
using ValviRel.Mobile.Views.Announcement;
using ValviRel.Mobile.Views.Calendar;
using ValviRel.Mobile.Views.Calendar.ShiftInProgress;
using ValviRel.Mobile.Views.FeedBack;
using ValviRel.Mobile.Views.LogTime;
using ValviRel.Mobile.Views.LogTime.Templates;
using ValviRel.Mobile.Views.Setting;
using ValviRel.Mobile.Views.Summary;
using ValviRel.ViewModels;

namespace ValviRel.Mobile.Services.Common
{
  public static class ViewRegister
  {
    public static MauiAppBuilder RegisterViews(this MauiAppBuilder builder)
    {
      // Each line registers a page and the view model used with it. AddTransient returns the
      // service collection, which lets the two calls chain on one line.
      builder.Services.AddTransient<LoginPage>().AddTransient<LoginViewModel>();
      builder.Services.AddTransient<ForgotPasswordPage>().AddTransient<ForgotPasswordViewModel>();
      builder.Services.AddTransient<CalendarPage>().AddTransient<CalendarViewModel>();
      builder.Services.AddTransient<SettingPage>().AddTransient<SettingsViewModel>();
      builder.Services.AddTransient<FeedView>().AddTransient<FeedViewModel>();
      builder.Services.AddTransient<FeedDetails>().AddTransient<FeedDetailViewModel>();
      builder.Services.AddTransient<LogTimePage>().AddTransient<LogTimeViewModel>();
      // Item and header templates are also transient, so every resolution gets its own template
      // and view model instance.
      builder.Services.AddTransient<ShiftItemTemplate>().AddTransient<ShiftItemViewModel>();
      builder.Services.AddTransient<ShiftTitleTemplate>().AddTransient<ShiftItemHeaderViewModel>();
      builder.Services.AddTransient<StartShiftPage>().AddTransient<StartShiftViewModel>();
      builder.Services.AddTransient<DashBoardPage>().AddTransient<DashBoardViewModel>();
      builder.Services.AddTransient<RequestHolidayView>().AddTransient<RequestHolidayViewModel>();
      builder.Services.AddTransient<SummaryViewPage>().AddTransient<SummaryViewViewModel>();
      builder.Services.AddTransient<ShiftNoteView>().AddTransient<ShiftNoteViewModel>();
      // This view model is registered on its own, with no page beside it.
      builder.Services.AddTransient<OnboardingPermissionViewModel>();
      builder.Services.AddTransient<ShiftInProgressPage>().AddTransient<ShiftInProgressViewModel>();
      builder.Services.AddTransient<ShiftDashBoardPage>().AddTransient<ShiftDashBoardPageViewModel>();
      builder.Services.AddTransient<FeedbackModalPage>().AddTransient<FeedbackModalViewModel>();
      return builder;
    }
  }
}
