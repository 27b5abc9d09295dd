using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace CoreLib.Common
{
    /// <summary>
    /// A control that hosts one TextBlock and shows Text in it; the derived controls shorten the text in
    /// MeasureOverride until it fits. The base MeasureOverride measures the hosted TextBlock.
    /// </summary>
    public class DynamicBaseTextBlock : ContentControl
    {
        protected TextBlock textBlock;

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(DynamicBaseTextBlock), new PropertyMetadata(string.Empty, OnTextChanged));

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(DynamicBaseTextBlock), new PropertyMetadata(TextWrapping.NoWrap, OnTextWrappingChanged));

        public DynamicBaseTextBlock()
        {
            textBlock = new TextBlock();
            // The hosted TextBlock is the whole content, so measuring this control measures it.
            this.Content = textBlock;
        }

        public string Text
        {
            // A null Text is read back as empty, so the derived controls can shorten it without a
            // null check.
            get { return (string)GetValue(TextProperty) ?? string.Empty; }
            set { SetValue(TextProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Drops the last character.
        /// </summary>
        protected virtual string ReduceText(string text)
        {
            // The text must not be empty here, or Substring throws; each call shortens it by one
            // character.
            return text.Substring(0, text.Length - 1);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DynamicBaseTextBlock)d;
            control.textBlock.Text = control.Text;
            // The full text is copied back before remeasuring, so shortening always starts again
            // from the whole string.
            control.InvalidateMeasure();
        }

        private static void OnTextWrappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DynamicBaseTextBlock)d;
            control.textBlock.TextWrapping = control.TextWrapping;
            control.InvalidateMeasure();
        }
    }
}
