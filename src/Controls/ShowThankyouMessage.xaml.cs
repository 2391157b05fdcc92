/*
 * A CommunityToolkit Popup with no code-behind logic, only its XAML-declared layout.
 */
using CommunityToolkit.Maui.Views;
using ValviRel.Mobile.Resources;

namespace ValviRel.Mobile.Controls;

public partial class ShowThankyouMessage : Popup
{
	public ShowThankyouMessage()
	{
		InitializeComponent();
	}
}
