/*
 * Builds one check-call log row: fixed text, then an italic pink label showing the bound item's
 * Status.
 */
namespace ValviRel.Mobile.Views.Calendar.ShiftInProgress;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
public partial class ShiftInProgressPage : ContentPage {
private sealed partial class CheckCallLogTemplate {
internal object LoadDataTemplate() {
var stackLayout = new StackLayout {
    Orientation = StackOrientation.Horizontal,
    Spacing = 0.0
};
// The row has zero spacing, so the trailing space in this text is the only gap before the status.
var label = new Label {
    Text = "Check call made at ",
    FontSize = 14.0
};
stackLayout.Children.Add(label);
var statusLabel = new Label();
statusLabel.SetBinding(Label.TextProperty, "Status");
// Throws if this key is missing from the application resources.
statusLabel.TextColor = (Color)Application.Current.Resources["ZalvaraPink"];
statusLabel.FontSize = 14.0;
statusLabel.FontAttributes = FontAttributes.Italic;
stackLayout.Children.Add(statusLabel);
return stackLayout;
}
}
}
