namespace ValviRel.Mobile.Views.Calendar.ShiftInProgress;

using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Extensions;
using ValviRel.Mobile.Controls;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.ViewModels;

public partial class ShiftInProgressPage : ContentPage
{
    public ShiftInProgressPage()
    {
        this.InitializeComponent();
    }
}
