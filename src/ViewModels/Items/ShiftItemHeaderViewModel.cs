/*
 * Wraps one section title string as a bindable item whose title changes raise property-change
 * notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ValviRel.Mobile.ViewModels.Base;

namespace ValviRel.Mobile.ViewModels.Items
{
    public partial class ShiftItemHeaderViewModel : BaseViewModel
    {
        [ObservableProperty]
        public string sectionTitle;

        public ShiftItemHeaderViewModel(string sectionTitle)
        {
            // Sets the generated property rather than the field, so change notification fires.
            SectionTitle = sectionTitle;
        }
    }
}
