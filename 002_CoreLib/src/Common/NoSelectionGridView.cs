/*
 * A GridView that forwards item clicks through its own ItemClick event. When
 * IsForceClearVisualState is set, it also puts the clicked item's container into the "Selected"
 * visual state without changing any selection.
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

namespace CoreLib.Common
{
    /// <summary>
    /// default value for selectionMode="None" selectionChanged="Event_GridView_SelectionChanged"&gt;
    /// if selectionChanged="Event_GridView_SelectionChanged"&gt; not set, Ctrl key and Shift key can't use.
    /// </summary>
    public class NoSelectionGridView : GridView
    {

        /// <summary>
        /// This event hides the GridView ItemClick event. Handlers attached through a
        /// GridView-typed reference subscribe to the base event instead.
        /// </summary>
        public event ItemClickEventHandler ItemClick;        

        public bool IsForceClearVisualState
        {
            get { return this._IsForceClearVisualState; }
            set { this._IsForceClearVisualState = value; }
        }
        bool _IsForceClearVisualState;

        void NoSelectionGridView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (IsForceClearVisualState)
            {
                var gridV = sender as GridView;
                // When ContainerFromItem returns null, the state change is skipped and the click
                // is still forwarded.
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

    }
}
