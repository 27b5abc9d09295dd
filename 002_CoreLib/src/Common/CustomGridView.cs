/*
 * A GridView whose SelectedItem falls back to the first item while the list has items. Its
 * item-click handling moves the clicked item into the selection before raising the class's own
 * ItemClick event. The private SelectedItem cache and the base GridView selection are kept in
 * step: the setter writes both, and the item-change handler copies the cache into the base when
 * the base has nothing selected.
 */
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Input;
using Windows.Foundation.Collections;
using Windows.System;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Composition;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI;
using System;

namespace CoreLib.Common
{
    /// <summary>
    /// default value for selectionMode="None" selectionChanged="Event_GridView_SelectionChanged"&gt;
    /// if selectionChanged="Event_GridView_SelectionChanged"&gt; not set, Ctrl key and Shift key can't use.
    /// </summary>
    public class CustomGridView : GridView
    {
        #region Event

        public event SelectionChangedEventHandler SelectionChanged;
        public event ItemClickEventHandler ItemClick;

        #endregion

        #region Properties
        /// <summary>
        /// Reading this property can change state. When the cached item is null or no longer in
        /// Items, it is replaced by Items[0]; when Items is empty, the cache is cleared.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                // if there is no selectedItem, set the first as selectedItem
                if (Items.Count > 0)
                {
                    if (_SelectedItem == null || !Items.Contains(_SelectedItem))
                    {
                        _SelectedItem = Items[0];
                    }
                }
                else if (Items.Count == 0)
                {
                    _SelectedItem = null;
                }
                return _SelectedItem;
            }
            set
            {
                if (_SelectedItem != value)
                {
                    _SelectedItem = value;
                    base.SelectedItem = value;
                }
            }
        }
        object _SelectedItem;
        public bool IsForceClearVisualState
        {
            get { return this._IsForceClearVisualState; }
            set { this._IsForceClearVisualState = value; }
        }
        bool _IsForceClearVisualState;
        private void Items_VectorChanged(Windows.Foundation.Collections.IObservableVector<object> sender, Windows.Foundation.Collections.IVectorChangedEventArgs @event)
        {
            // Reading SelectedItem here picks the first item, so adding items to an empty view
            // selects the first one.
            if (sender.Count > 0 && base.SelectedItem == null)
            {
                base.SelectedItem = SelectedItem;
            }
        }
        void CustomGridView_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Clicking the item that is already selected returns early, so no ItemClick event is
            // raised for it.
            if (base.SelectedItem == e.ClickedItem)
            {
                return;
            }

            SelectedItem = e.ClickedItem;
            if (IsForceClearVisualState)
            {
                var gridV = sender as GridView;
                // ContainerFromItem can return null. In that case the visual-state change is
                // skipped and the click is still forwarded.
                var item = gridV.ItemContainerGenerator.ContainerFromItem(e.ClickedItem) as GridViewItem;
                if (item != null)
                {
                    VisualStateManager.GoToState(item, "Selected", false);
                }
            }
            if (null != ItemClick)
            {
                ItemClick(sender, e);
            }
        }

        #endregion
    }
}
