/*
 * Extends GridView so each item's container takes its column and row span from the item's
 * UIColumnSpan and UIRowSpan properties. This lets a VariableSizedWrapGrid panel lay out items of
 * different sizes.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Animation;

namespace CoreLib.Common
{
    public class VariableGridView : GridView
    {
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            Binding b = new Binding();
            b.Source = item;
            b.Path = new PropertyPath("UIColumnSpan");

            (element as GridViewItem).SetBinding(VariableSizedWrapGrid.ColumnSpanProperty, b);

            // A separate Binding with its own path carries the row span, and both spans are bound
            // before the base preparation runs.
            b = new Binding();
            b.Source = item;
            b.Path = new PropertyPath("UIRowSpan");
            (element as GridViewItem).SetBinding(VariableSizedWrapGrid.RowSpanProperty, b);

            base.PrepareContainerForItemOverride(element, item);
        }
    }
}
