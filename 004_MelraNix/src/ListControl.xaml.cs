using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MelraNix {
  /// <summary>
  /// ListControl 的互動邏輯
  /// </summary>
  public class ListControl : Control {
    /// <summary>
    /// Typed as IEnumerable&lt;object&gt;, so a list of value types such as List&lt;int&gt; will
    /// not be accepted as a binding source; reference-type sequences are.
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable<object>), typeof(ListControl), new PropertyMetadata(null));
    public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.RegisterAttached("ItemTemplate", typeof(DataTemplate), typeof(ListControl), new PropertyMetadata(null));

    /// <summary>
    /// Initializes a new instance of the <see cref="ListControl"/> class.
    /// </summary>
    public ListControl() {
      // The template part may not exist when properties are first set, so loading is retried on
      // Loaded if it has not happened yet.
      Loaded += ListControl_Loaded;
    }

    /// <summary>
    /// Handles the Loaded event of the ListControl control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
    private void ListControl_Loaded(object sender, RoutedEventArgs e) {
      if (!IsItemsLoaded) {
        LoadItems();
      }
    }

    /// <summary>
    /// Gets or sets the ItemsSource.
    /// </summary>
    public IEnumerable<object> ItemsSource {
      get { return (IEnumerable<object>)this.GetValue(ItemsSourceProperty); }
      set { this.SetValue(ItemsSourceProperty, value); }
    }

    /// <summary>
    /// Gets or sets the ItemTemplate.
    /// </summary>
    public DataTemplate ItemTemplate {
      get { return (DataTemplate)this.GetValue(ItemTemplateProperty); }
      set { this.SetValue(ItemTemplateProperty, value); }
    }

    /// <summary>
    /// Loads the items.
    /// </summary>
    private void LoadItems() {
      // Loading is skipped until the source is non-empty, a template is set and the template part
      // PanelRoot has been found; an empty or missing source clears any earlier children.
      if (ItemsSource == null || ItemsSource.Count() == 0 || ItemTemplate == null || PanelRoot == null) {
        if (PanelRoot != null && (ItemsSource == null || !ItemsSource.Any())) {
          PanelRoot.Children.Clear();
        }
        return;
      }
      lock (this) {
        // Children are rebuilt from scratch on every load, one element per item, with the item as
        // its DataContext.
        PanelRoot.Children.Clear();
        foreach (var Item in ItemsSource) {
          // The template root must be a FrameworkElement; otherwise the cast yields null and the
          // next line throws.
          FrameworkElement Element = ItemTemplate.LoadContent() as FrameworkElement;
          Element.DataContext = Item;

          PanelRoot.Children.Add(Element);
        }
        IsItemsLoaded = true;
      }
    }

    /// <summary>
    /// OnPropertyChanged
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
      base.OnPropertyChanged(e);
      // Changing either the source or the template forces a full reload.
      if (e.Property == ItemsSourceProperty || e.Property == ItemTemplateProperty) {
        IsItemsLoaded = false;
        LoadItems();
      }
      if (e.Property == ItemsSourceProperty) {
        // The handler is moved from the old collection to the new one, so a replaced source stops
        // updating this control.
        if (e.OldValue is INotifyCollectionChanged) {
          (e.OldValue as INotifyCollectionChanged).CollectionChanged -= ListControl_ItemsChanged;
        }
        if (ItemsSource is INotifyCollectionChanged) {
          (ItemsSource as INotifyCollectionChanged).CollectionChanged += ListControl_ItemsChanged;
        }
      }
    }

    /// <summary>
    /// Handles the ItemsChanged event of the ListControl control.
    /// </summary>
    private void ListControl_ItemsChanged(object sender, NotifyCollectionChangedEventArgs e) {
      // Change notifications are ignored until the template and its panel exist.
      if (ItemsSource == null || ItemTemplate == null || PanelRoot == null) {
        return;
      }
      switch (e.Action) {
        //增加項目
        case NotifyCollectionChangedAction.Add:
          // Assumes panel children line up one-to-one with source items by index, which holds only
          // after a complete load.
          int NewIndex = e.NewStartingIndex;
          FrameworkElement Item = ItemTemplate.LoadContent() as FrameworkElement;
          Item.DataContext = ItemsSource.ElementAt(NewIndex);
          PanelRoot.Children.Insert(NewIndex, Item);
          break;
        case NotifyCollectionChangedAction.Move:
          int targetIndex = e.NewStartingIndex;
          int sourceIndex = e.OldStartingIndex;
          UIElement ChooseItem = PanelRoot.Children[sourceIndex];
          PanelRoot.Children.RemoveAt(sourceIndex);
          PanelRoot.Children.Insert(targetIndex, ChooseItem);
          break;
        //移除項目
        case NotifyCollectionChangedAction.Remove:
          List<UIElement> RemoveItems = new List<UIElement>();
          foreach (FrameworkElement cItem in PanelRoot.Children) {
            if (cItem == null) {
              continue;
            }
            // Remove matches by DataContext, so every element bound to an equal item is removed,
            // not just the one at the old index.
            if (e.OldItems.Contains(cItem.DataContext)) {
              RemoveItems.Add(cItem);
            }
          }
          foreach (UIElement uItem in RemoveItems) {
            PanelRoot.Children.Remove(uItem);
          }
          break;
        //替換項目
        case NotifyCollectionChangedAction.Replace:
          // Replace keeps the existing element and only swaps its DataContext.
          FrameworkElement nItem = PanelRoot.Children[e.NewStartingIndex] as FrameworkElement;
          nItem.DataContext = ItemsSource.ElementAt(e.NewStartingIndex);
          break;
        //清除全部項目
        case NotifyCollectionChangedAction.Reset:
          PanelRoot.Children.Clear();
          break;
      }
      // Whatever the action, the panel is then fully rebuilt from the source, so the per-action
      // edits above are always overwritten.
      lock (this) {
        PanelRoot.Children.Clear();
        foreach (var newItem in ItemsSource) {
          FrameworkElement Element = ItemTemplate.LoadContent() as FrameworkElement;
          Element.DataContext = newItem;
          PanelRoot.Children.Add(Element);
        }
        IsItemsLoaded = true;
      }
    }

    /// <summary>
    /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.OnApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
    /// </summary>
    public override void OnApplyTemplate() {
      base.OnApplyTemplate();
      // PanelRoot stays null if the template has no Panel named PartRoot's name "PanelRoot", and
      // nothing is then shown.
      PanelRoot = GetTemplateChild("PanelRoot") as Panel;
    }

    #region Private Fields
    private bool IsItemsLoaded = false;
    private Panel PanelRoot = null;
    #endregion
  }
}
