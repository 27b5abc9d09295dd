// Replacement of the QR code control library, which no registry serves: a WPF control that shows Text as a QR code.
// The encoding is done by the QRCoder package; this control only draws its module matrix.
using System.Windows;
using System.Windows.Media;
using QRCoder;

namespace QRCodeEncoder
{
    public class QrCodeGeoControl : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(QrCodeGeoControl), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (string.IsNullOrEmpty(Text)) return;
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(Text, QRCodeGenerator.ECCLevel.M))
            {
                var matrix = data.ModuleMatrix;
                double side = System.Math.Min(ActualWidth, ActualHeight);
                double cell = side / matrix.Count;
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, side, side));
                for (int row = 0; row < matrix.Count; row++)
                    for (int col = 0; col < matrix.Count; col++)
                        if (matrix[row][col]) dc.DrawRectangle(Brushes.Black, null, new Rect(col * cell, row * cell, cell, cell));
            }
        }
    }
}
