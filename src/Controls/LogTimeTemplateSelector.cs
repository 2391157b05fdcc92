using ValviRel.Mobile.ViewModels.Items;

namespace ValviRel.Mobile.Controls;

/// <summary>
/// Picks the header template for section titles and the shift template for shifts.
/// </summary>
public class LogTimeTemplateSelector : DataTemplateSelector
{
    public DataTemplate ShiftItemTemplate { get; set; }

    public DataTemplate ShiftTitleTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        => item is ShiftItemHeaderViewModel ? ShiftTitleTemplate : ShiftItemTemplate;
}
