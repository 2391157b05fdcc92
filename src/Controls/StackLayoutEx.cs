/*
 * Fills a StackLayout with one view per item of a bound collection, each built from ItemTemplate
 * with that item as its BindingContext. Setting ItemsSource or ItemTemplate clears all children
 * and rebuilds them through CreateStack. When the source raises collection-change notifications, a
 * handler hooked in OnItemsSourceChanged updates the children in place: it removes views bound to
 * old items and appends views for new ones. Changing ItemsSource unhooks the previous collection
 * first, so only the current one drives updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Maui.Controls;

namespace ValviRel.Mobile.Controls
{
    public class StackLayoutEx : StackLayout
    {
        #region Properties

        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        #endregion

        #region Methods

        public StackLayoutEx() : base()
        {
        }

        /// <summary>
        /// Always clears first, so a missing source or template leaves the layout empty rather than
        /// showing stale rows.
        /// </summary>
        public void CreateStack()
        {
            Children.Clear();

            // Count() walks the whole source once before the loop walks it again; an empty source,
            // for example, gives no children.
            if (ItemsSource == null || ItemsSource.Count() == 0 || ItemTemplate == null)
                return;

            foreach (var item in ItemsSource)
            {
                // Rows are built only for non-null items, so a source of three items with one null
                // gives two children.
                if (item == null)
                    continue;

                Children.Add(CreateCellView(item));
            }
        }

        /// <summary>
        /// Reset rebuilds every row. Remove and Replace drop the old items' views. For Add and
        /// Replace, views for new items are appended after the existing children, and
        /// e.NewStartingIndex is not used.
        /// </summary>
        void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Reset does any work here; the Add case just breaks, and the checks below handle
            // it. A Move action matches no branch, so the children keep their order.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    CreateStack();
                    break;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        // The match uses reference equality on BindingContext and removes only the
                        // first such view. If two views are bound to item A and OldItems holds A
                        // once, one view stays.
                        var view = Children.OfType<View>().FirstOrDefault(c => c.BindingContext == item);
                        if (view != null)
                            Children.Remove(view);
                    }
                }
            }

            // For Replace, the old views were removed above, so the new views land at the end
            // instead of at the replaced position.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                if (e.NewItems != null)
                {
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        var item = e.NewItems[i];
                        Children.Add(CreateCellView(item));
                    }
                }
            }
        }

        View CreateCellView(object item)
        {
            // Each call builds a fresh view from the template. Setting BindingContext to the item
            // is what lets the removal lookup find this view later.
            View view = (View) ItemTemplate.CreateContent();
            view.BindingContext = item;

            return view;
        }

        void UnHook(INotifyCollectionChanged oldValue)
        {
            if (oldValue != null)
                oldValue.CollectionChanged -= collection_CollectionChanged;
        }

        void Hook(INotifyCollectionChanged newValue)
        {
            if (newValue != null)
                newValue.CollectionChanged += collection_CollectionChanged;
        }

        #endregion

        #region Bindable Properties

        public static readonly BindableProperty ItemsSourceProperty = 
            BindableProperty.Create
            (
                "ItemsSource", 
                typeof(IEnumerable<object>), 
                typeof(StackLayoutEx),
                null, 
                BindingMode.OneWay, 
                null,
                OnItemsSourceChanged, 
                null,
                null, 
                null
            );

        /// <summary>
        /// Unhooking before hooking stops a replaced collection from still adding or removing
        /// children. A source that does not raise change notifications is only read once, by the
        /// rebuild below.
        /// </summary>
        static void OnItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var stack = (StackLayoutEx)bindable;
            if (oldvalue is INotifyCollectionChanged)
                stack.UnHook((INotifyCollectionChanged)oldvalue);
            if (newvalue is INotifyCollectionChanged)
                stack.Hook((INotifyCollectionChanged)newvalue);

            stack.CreateStack();
        }

        public static readonly BindableProperty ItemTemplateProperty = 
            BindableProperty.Create
            (
                "ItemTemplate", 
                typeof(DataTemplate), 
                typeof(StackLayoutEx),
                null, 
                BindingMode.OneWay, 
                null, 
                OnItemTemplateChanged, 
                null, 
                null, 
                null
            );

        /// <summary>
        /// Rebuilding all rows makes existing items use the new template at once.
        /// </summary>
        static void OnItemTemplateChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var stack = (StackLayoutEx)bindable;
            stack.CreateStack();
        }

        #endregion
    }
}
