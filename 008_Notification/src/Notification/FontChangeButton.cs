/*
 * A button whose text font size follows the mouse state: index 0 is normal, 1 is hover and 2 is
 * pressed. The sizes come from the VisualFontSizeGroup string. Once the template is loaded, the
 * button finds its TextBlock, applies the normal size and fixes MinWidth from that measurement. It
 * then attaches mouse handlers, and each mouse event picks a new size for the TextBlock.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Notification
{
    public partial class FontChangeButton : Button
    {
        /// <summary>
        /// The default "12" is a single value, so hover becomes 12.6 and pressed becomes 11.4 (see
        /// GetFontSize).
        /// </summary>
        public static readonly DependencyProperty VisualFontSizeGroupProperty = DependencyProperty.RegisterAttached(
      "VisualFontSizeGroup", typeof(string), typeof(FontChangeButton), new PropertyMetadata("12"));

        public string VisualFontSizeGroup
        {
            get { return (string)GetValue(VisualFontSizeGroupProperty); }
            set { SetValue(VisualFontSizeGroupProperty, value); }
        }

        private TextBlock tb;
        public FontChangeButton()
        {
            InitializeComponent();
            Loaded+=FontChangeButton_Loaded;
        }

        /// <summary>
        /// Fallback sizes for normal, hover and pressed, used when the group string gives no usable
        /// entry for an index.
        /// </summary>
        double[] defaultGpsize = new double[] { 12, 13, 10 };

        private void FontChangeButton_Loaded(object sender, RoutedEventArgs e)
        {
            // The control template must have a TextBlock named tbContent; otherwise tb is null and
            // the next line throws.
            tb = GetTemplateChild("tbContent") as TextBlock;
            tb.FontSize = GetFontSize(0);
            // UpdateLayout forces a layout pass so that ActualWidth reflects the normal font size
            // just applied.
            tb.UpdateLayout();
            MinWidth = tb.ActualWidth * 1.05;
            MouseEnter += MouseEventHandler;
            MouseLeave += MouseEventHandler;
            MouseLeftButtonDown += MouseEventHandler;
            PreviewMouseLeftButtonUp += MouseEventHandler;
            PreviewMouseLeftButtonUp += MouseEventHandler;
        }

        private void MouseEventHandler(object sender, MouseEventArgs e)
        {
            int index = 0;
            // Pressed takes priority over hover; with neither, the size goes back to normal.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                index = 2;
            }
            else if (IsMouseOver)
            {
                index = 1;
            }
            tb.FontSize = GetFontSize(index);
        }

        private double GetFontSize(int index)
        {
            index %= 3;
            // Entries may be separated by spaces, commas or semicolons, and empty pieces are
            // dropped, so "12, 13,10" yields three sizes.
            var gp = VisualFontSizeGroup.Split(new char[] { ' ', ',', ';' }).Where(it => !(string.IsNullOrEmpty(it))).ToArray();
            if (gp.Count() > index)
            {
                // Parsing uses the current culture and throws on an entry that is not numeric.
                return Double.Parse(gp[index]);
            }
            else if (gp.Count() == 1)
            {
                // With one entry such as "20", hover gives 20 * 1.05 = 21 and pressed gives 20 *
                // 0.95 = 19.
                var diffParam = 0.05;
                var nmSz = double.Parse(gp[0]);
                if (index == 1)
                {
                    return nmSz * (1 + diffParam);
                }
                else if (index == 2)
                {
                    return nmSz * (1 - diffParam);
                }
            }
            // Reached when the group is empty, or when it has two entries and the pressed size
            // (index 2) is requested, which returns 10.
            return defaultGpsize[index];
        }
    }
}
