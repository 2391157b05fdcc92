// Stand-in for Syncfusion.Maui.TabView (not served by NuGet here): only the members this app calls.
// No tab bar is drawn: the view's Content is the selected SfTabItem, which hosts that item's Content.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Syncfusion.Maui.TabView;

public enum TabBarPlacement
{
    Top,
    Bottom,
}

public enum TabIndicatorPlacement
{
    Top,
    Bottom,
    Fill,
}

public class SfTabItem : ContentView
{
    /// <summary>
    /// Header, ImageSource and TextColor are plain properties in this stub, so they cannot be
    /// binding targets; the library's tab item declares them as bindable properties.
    /// </summary>
    public string Header { get; set; }

    public ImageSource ImageSource { get; set; }

    public Color TextColor { get; set; }
}

public class TabItemCollection : ObservableCollection<SfTabItem>
{
}

public class TabSelectionChangedEventArgs : EventArgs
{
    public int OldIndex { get; init; }

    public int NewIndex { get; init; }
}

public class SfTabView : ContentView
{
    public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
        nameof(Items), typeof(TabItemCollection), typeof(SfTabView), null,
        propertyChanged: (b, o, n) => ((SfTabView)b).OnItemsChanged((TabItemCollection)o, (TabItemCollection)n),
        defaultValueCreator: _ => new TabItemCollection());

    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
        nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged((int)o, (int)n));

    public SfTabView() => OnItemsChanged(null, Items);

    public event EventHandler<TabSelectionChangedEventArgs> SelectionChanged;

    public TabItemCollection Items
    {
        get => (TabItemCollection)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    public TabBarPlacement TabBarPlacement { get; set; }

    public Brush IndicatorBackground { get; set; }

    public TabIndicatorPlacement IndicatorPlacement { get; set; }

    void OnItemsChanged(TabItemCollection oldItems, TabItemCollection newItems)
    {
        if (oldItems != null)
            oldItems.CollectionChanged -= OnItemsCollectionChanged;
        if (newItems != null)
            newItems.CollectionChanged += OnItemsCollectionChanged;
        ShowSelected();
    }

    void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowSelected();

    void OnSelectedIndexChanged(int oldIndex, int newIndex)
    {
        ShowSelected();
        SelectionChanged?.Invoke(this, new TabSelectionChangedEventArgs { OldIndex = oldIndex, NewIndex = newIndex });
    }

    void ShowSelected()
    {
        var items = Items;
        var index = SelectedIndex;
        Content = items != null && index >= 0 && index < items.Count ? items[index] : null;
    }
}
