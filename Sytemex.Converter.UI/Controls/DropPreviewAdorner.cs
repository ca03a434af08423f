using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Sytemex.Converter.UI.Controls
{
    /// <summary>
    /// Drag preview of a list row: a half transparent picture of the dragged item that follows the
    /// cursor over the list. It cannot be hit-tested, so it does not hide the rows under it.
    /// </summary>
    class DropPreviewAdorner : SimpleMovingAdorner
    {
        #region Public Constructors
        /// <summary>
        /// The item is pictured at once, because the dragged file leaves the list when the drag
        /// starts and its row is emptied.
        /// </summary>
        public DropPreviewAdorner(ReorderableListBox listBox, ListBoxItem item)
            : base(listBox)
        {
            Size size = item.RenderSize;
            DrawingVisual drawing = new DrawingVisual();
            using (DrawingContext context = drawing.RenderOpen())
                context.DrawRectangle(new VisualBrush(item), null, new Rect(size));
            RenderTargetBitmap picture = new RenderTargetBitmap((int)size.Width + 1, (int)size.Height + 1, 96, 96, PixelFormats.Pbgra32);
            picture.Render(drawing);

            _child = new Rectangle();
            _child.Width = size.Width;
            _child.Height = size.Height;
            _child.Fill = new ImageBrush(picture);
            _child.Opacity = 0.5;
            _child.IsHitTestVisible = false;
        }
        #endregion Public Constructors
    }
}
