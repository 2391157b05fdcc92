/*
 * A popup that shows the given loader text in its label.
 */
using CommunityToolkit.Maui.Views;

namespace ValviRel.Mobile.Controls;

public partial class SpinnerControl : Popup
{
	public SpinnerControl(string loaderText)
	{
		InitializeComponent();

        lbl_loaderText.Text = loaderText;
	}
}
