/*
 * Builds a drag preview of a file: a panel with the file's icon above its bare name is painted
 * through a VisualBrush onto a rectangle that the base class positions. The constructor sizes the
 * preview from the measured name and a fixed height. It then centres the preview on the current
 * mouse position.
 */
namespace Sytemex.Converter.UI.Controls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;    
    using Sytemex.Converter.UI.Utils;

    internal class FilePreviewAdorner : SimpleMovingAdorner {

        public FilePreviewAdorner(UIElement adornedElement, string file)
            : base(adornedElement) {
            _child = new Rectangle();
            Image image = CreateImageByBitmap(Helpers.CreateFileImage(file));
            TextBlock textBlock = CreateTextBlock(file);
            // Measures the name at the same 14-point size the text block uses, so the preview is
            // as wide as the displayed text.
            FormattedText formattedText = new FormattedText(
                textBlock.Text,
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface("Segoe UI"),
                14,
                Brushes.Black);
            StackPanel sp = new StackPanel();
            sp.BeginInit();
            sp.Width = formattedText.Width;
            // 52 is the 32-pixel minimum image height plus the 20-pixel maximum text height.
            sp.Height = 52;
            sp.Children.Add(image);
            sp.Children.Add(textBlock);
            sp.EndInit();
            _child.Width = formattedText.Width;
            _child.Height = 52;
            // Keeps the preview out of hit testing, so mouse input under the cursor reaches the
            // elements beneath it.
            _child.IsHitTestVisible = false;
            _child.Fill = new VisualBrush(sp);
            // The offsets put the rectangle's centre at the mouse. With a width of 120 and the
            // mouse at X 300 relative to the adorned element, the left offset is 240.
            _leftOffset = Mouse.GetPosition(adornedElement).X - _child.Width / 2;
            _topOffset = Mouse.GetPosition(adornedElement).Y - _child.Height / 2;
        }

        private static Image CreateImageByBitmap(BitmapImage bitmap) {
            Image image = new Image();
            image.BeginInit();
            image.MinHeight = 32;
            image.MinWidth = 32;
            image.Source = bitmap;
            image.Stretch = Stretch.None;
            image.EndInit();
            return image;
        }

        private static TextBlock CreateTextBlock(string file) {
            TextBlock textBlock = new TextBlock();
            textBlock.BeginInit();
            textBlock.MaxHeight = 20;
            textBlock.FontSize = 14;
            textBlock.TextAlignment = TextAlignment.Center;
            textBlock.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            // LastIndexOf gives -1 when there is no backslash, so the whole string is kept.
            // C:\a\clip.avi becomes clip.avi.
            textBlock.Text = file.Substring(file.LastIndexOf('\\') + 1);
            textBlock.EndInit();
            return textBlock;
        }
    }
}
