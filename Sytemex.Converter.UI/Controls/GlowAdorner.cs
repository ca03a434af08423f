/*
 * Builds the visual for an adorner: a rectangle of fixed width and caller-given height, with
 * transparent fill, a one-pixel gray border and a light outer glow, stored in the inherited _child
 * field.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Effects;

namespace Sytemex.Converter.UI.Controls
{
	class GlowAdorner : SimpleMovingAdorner
	{
		#region Public Constructors
		public GlowAdorner(UIElement adornedElement, double height)
			: base(adornedElement)
		{
			_child = new Rectangle();
			_child.Width = _listBoxWidth;
			_child.Height = height;
			_child.Fill = new SolidColorBrush(Brushes.Transparent.Color);
			_child.Stroke = new SolidColorBrush(Color.FromRgb(100, 100, 100));
			_child.StrokeThickness = 1;

			OuterGlowBitmapEffect bitmapEffect = new OuterGlowBitmapEffect();
			bitmapEffect.GlowSize = 10;

			bitmapEffect.GlowColor = Color.FromRgb(230, 230, 230);
			_child.BitmapEffect = bitmapEffect;
		}
		#endregion Public Constructors

		#region Private Fields
		/// <summary>
		/// Width of the rectangle in device-independent units; being static, it is set before any
		/// constructor runs.
		/// </summary>
		private static readonly double _listBoxWidth = 500;
		#endregion Private Fields
	}
}
