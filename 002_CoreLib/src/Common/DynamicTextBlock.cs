/*
 * Shortens the displayed text until it fits. It measures with one direction left unbounded (height
 * when wrapping, width otherwise) and shows each shortened form with "..." appended.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace CoreLib.Common
{
    public class DynamicTextBlock : DynamicBaseTextBlock
    {
        protected override Size MeasureOverride(Size availableSize)
        {

            bool isWrappingEnable = this.TextWrapping == TextWrapping.Wrap;
            Size measureSize = isWrappingEnable ? new Size(availableSize.Width, double.PositiveInfinity) : new Size(double.PositiveInfinity, availableSize.Height);
            string str = this.Text;
            textBlock.Text = str;
            Size s = base.MeasureOverride(measureSize);
            while (isWrappingEnable ? s.Height > availableSize.Height : s.Width > availableSize.Width)
            {
                int n = str.Length;
                if (str.Length > 0)
                {
                    str = this.ReduceText(str);
                }
                // Stops when ReduceText no longer shortens the string, so text that can never fit
                // ends the loop instead of repeating forever.
                if (str.Length == n)
                {
                    break;
                }
                textBlock.Text = str + "...";
                s = base.MeasureOverride(measureSize);
            }
            return base.MeasureOverride(availableSize);
        }
    }
}
