/*
 * Hosts the summary chart and ties it to the view model given to the constructor. The constructor
 * builds the XAML, binds the view model, configures the chart through OnViewModelSet and listens
 * for messenger messages that ask the summary to refresh. OnViewModelSet hands the chart the view
 * model's label functions, colours and granularity, and subscribes to ChartChanged so that each
 * change copies ItemsSources into the chart.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Controls;
using ValviRel.Mobile.Controls;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.Firebase;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.ViewModels;
using ValviRel.Services.Common;

namespace ValviRel.Mobile.Views.Summary;

public partial class SummaryViewPage
{
    #region variables
    private SummaryViewViewModel summaryViewModel;
#pragma warning disable IDE0052
    private readonly IFirebaseAnalyticsService firebaseAnalyticsService;
#pragma warning restore IDE0052
    private readonly IFirebaseCrashlyticsService firebaseCrashlyticsService;
    #endregion
    
    public SummaryViewPage(SummaryViewViewModel summaryViewModel)
    {
        // Both services come from the running app's service provider and stay null when there is
        // no current platform application.
        firebaseAnalyticsService = IPlatformApplication.Current?.Services.GetService<IFirebaseAnalyticsService>();
        firebaseCrashlyticsService = IPlatformApplication.Current?.Services.GetService<IFirebaseCrashlyticsService>();
        
        // Must run before OnViewModelSet, because SummaryChart exists only once the XAML is built.
        InitializeComponent();
        BindingContext = summaryViewModel;
        this.summaryViewModel = summaryViewModel;
        OnViewModelSet();
        WeakReferenceMessenger.Default.Register<MessageService>(this, async (r, m) =>
        {
            // This is a case-sensitive substring test, so "RefreshSummary" triggers a refresh
            // while "summary" does not.
            if (m.Value.Contains("Summary"))
            {
                summaryViewModel.OnAppearing();
                await Task.Delay(3000);
            }
        });
    }

    /// <summary>
    /// Update the chart axis labels functions after new viewmodel is set
    /// </summary>
    private void OnViewModelSet()
    {
        try
        {
            if (summaryViewModel != null)
            {
                SummaryChart.GetXAxisLabelFunc = summaryViewModel.GetXAxisLabel;
                SummaryChart.GetYAxisLabelFunc = summaryViewModel.GetYAxisLabel;
                SummaryChart.GetMarkerTextFunc = summaryViewModel.GetMarkerText;
                // A fixed grey comes first, followed by two colours from the app resources; a
                // missing resource key throws and is handled by the catch below.
                SummaryChart.DataSetColours = new[] {
                    Microsoft.Maui.Graphics.Color.FromRgba("#d1d1d1"), (Microsoft.Maui.Graphics.Color)Application.Current.Resources["ZalvaraPinkTinted"],
                    (Microsoft.Maui.Graphics.Color)Application.Current.Resources["ZalvaraOrangeTinted"],
                };
                SummaryChart.XGranularity = 1;
#pragma warning disable CS8629
                SummaryChart.YGranularity = 1;
#pragma warning restore CS8629
                // Called again on each chart property change: the handler is added once.
                summaryViewModel.ChartChanged -= ViewModel_ChartChanged;
                summaryViewModel.ChartChanged += ViewModel_ChartChanged;
                // Each configuration pass broadcasts businessStream to any registered recipients.
                WeakReferenceMessenger.Default.Send(new SummaryMessageService(summaryViewModel.businessStream));
            }
        }
        catch (Exception e)
        {
            // Configuration failures are reported to Crashlytics and Analytics rather than passed
            // to the caller.
            firebaseCrashlyticsService.Log(e);
            firebaseAnalyticsService.Log(e.Message, "screen_view", "screen_name");
        }
        
    }

    private void ViewModel_ChartChanged(object sender, EventArgs e)
    {
        SummaryChart.ItemsSource = summaryViewModel?.ItemsSources;
    }

    private void SummaryChart_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnViewModelSet();
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
    }
}
