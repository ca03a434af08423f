/*
 * A base for adorners that draw one Rectangle over an adorned element and can be shifted away from
 * it by a pixel offset. Derived classes create the rectangle; this class measures, arranges and
 * exposes it as the only visual child. Setting LeftOffset or TopOffset stores the value and asks
 * the surrounding AdornerLayer to update, which makes WPF call GetDesiredTransform again and apply
 * the new translation.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Sytemex.Converter.UI.Controls
{
    /// <summary>
    /// This adorner move around the control and let move the control to the correct position.
    /// </summary>
    abstract class SimpleMovingAdorner : Adorner
    {
        #region Constructors
        protected SimpleMovingAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        #endregion
        #region Fields
        /// <summary>
        /// Derived classes must assign this before the first layout pass, because MeasureOverride,
        /// ArrangeOverride and GetVisualChild use it without a null check.
        /// </summary>
        protected Rectangle _child;

        protected double _leftOffset;
        protected double _topOffset;
        #endregion
        #region Properties
        public bool IsSet { get; set; }

        /// <summary>
        /// Each set moves the adorner at once through UpdatePosition, so changing both offsets
        /// triggers two layer updates.
        /// </summary>
        public double LeftOffset
        {
            get { return _leftOffset; }
            set
            {
                _leftOffset = value;
                UpdatePosition();
            }
        }

        public double TopOffset
        {
            get { return _topOffset; }
            set
            {
                _topOffset = value;
                UpdatePosition();
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Before the adorner is added to an AdornerLayer, Parent is not a layer and this does
        /// nothing; the offset is then applied at the first layout.
        /// </summary>
        public void UpdatePosition()
        {
            AdornerLayer adornerLayer = this.Parent as AdornerLayer;
            if (adornerLayer != null)
            {
                adornerLayer.Update(this.AdornedElement);
            }
        }
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
        #endregion
        #region Overriden methods
        /// <summary>
        /// The offset is added after the transform the base class computes, so it moves the adorner
        /// in the layer's coordinates: with offsets (10, 5) the rectangle is drawn 10 pixels right
        /// of and 5 pixels below the adorned element.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(LeftOffset, TopOffset));
            return result;
        }
        /// <summary>
        /// The adorner takes exactly the size its rectangle asks for.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(finalSize));
            return finalSize;
        }
        /// <summary>
        /// The index is ignored, because VisualChildrenCount reports a single child.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _child;
        }
        #endregion
    }
}
