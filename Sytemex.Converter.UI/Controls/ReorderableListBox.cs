/*
 * Lets the user reorder the list by dragging an item with the left mouse button. While dragging, a
 * preview adorner follows the pointer and a glow bar snaps to 70-pixel rows. A left press arms the
 * drag, and the selection change that follows picks the dragged item and builds the preview. The
 * first mouse move shows the adorners and raises StartedDragging, and releasing the button raises
 * FinishedDragging with the item under the pointer. A second path, switched on by ForceDragging,
 * moves an externally supplied preview and highlights items during system drag-and-drop, using the
 * same cached adorner layer.
 */
using Sytemex.Converter.UI.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Windows.Threading;


namespace Sytemex.Converter.UI.Controls
{
    public sealed class ReorderableListBox : ListBox
    {
        /// <summary>
        /// Pointer position, in list coordinates, where the last completed drag ended; exposed
        /// through EndPoint.
        /// </summary>
        private Point _endPoint;
        /// <summary>
        /// True between picking the drag item and the first mouse move. While true the adorners are
        /// not yet shown, and a release ends the drag without raising FinishedDragging, so a plain
        /// click is not reported as a move.
        /// </summary>
        private bool _firstMove;
        /// <summary>
        /// Set by every left press. Cleared by a right press, by FinishDragging once an item was
        /// picked, when the picked item is empty, or through IsDragging.
        /// </summary>
        private bool _dragging;
        /// <summary>
        /// Guards OnSelectionChanged so only the first selection change of a drag picks the dragged
        /// item; reset in FinishDragging.
        /// </summary>
        private bool _dragItemSelected;
        private AdornerLayer _adornerLayer;
        private DropPreviewAdorner _overlayElement;
        private int _originalItemIndex;
        /// <summary>
        /// Backing delegates for the two events, invoked directly where the drag starts and
        /// finishes; the accessors below combine and remove handlers on them.
        /// </summary>
        private EventHandler<StartedDraggingEventArgs> _startedDragging;
        private EventHandler<FinishedDraggingEventArgs> _finishedDragging;
        /// <summary>
        /// _glowEffectAdorner highlights the target item on the ForceDragging path; _glowIndicator
        /// marks the drop row during an internal reorder.
        /// </summary>
        private GlowAdorner _glowEffectAdorner, _glowIndicator;
        /// <summary>
        /// Index last highlighted in DragOver, so the glow is rebuilt only when the pointer reaches
        /// a different item; -1 means none yet.
        /// </summary>
        private int _currentGlowIndex = -1;
        public event EventHandler<StartedDraggingEventArgs> StartedDragging
        {
            add { _startedDragging = (EventHandler<StartedDraggingEventArgs>)Delegate.Combine(_startedDragging, value); }
            remove { _startedDragging = (EventHandler<StartedDraggingEventArgs>)Delegate.Remove(_startedDragging, value); }
        }
        public event EventHandler<FinishedDraggingEventArgs> FinishedDragging
        {
            add { _finishedDragging = (EventHandler<FinishedDraggingEventArgs>)Delegate.Combine(_finishedDragging, value); }
            remove { _finishedDragging = (EventHandler<FinishedDraggingEventArgs>)Delegate.Remove(_finishedDragging, value); }
        }
        #region Public Properties
        /// <summary>
        /// Index of the item when it was picked for dragging, recorded in OnSelectionChanged;
        /// together with the item in FinishedDraggingEventArgs it gives the source and target of
        /// the move.
        /// </summary>
        public int OriginalItemIndex
        {
            get { return _originalItemIndex; }
            set { _originalItemIndex = value; }
        }
        public AdornerLayer AdornerLayer
        {
            get
            {
                if (_adornerLayer != null)
                    return _adornerLayer;

                // The layer is looked up once and cached, which needs the control to already sit
                // in a tree with an adorner decorator; a null lookup is returned as it is and not
                // cached, so a later call looks again.
                _adornerLayer = AdornerLayer.GetAdornerLayer(this);
                return _adornerLayer;
            }
        }
        public bool IsDragging
        {
            get { return _dragging; }
            set { _dragging = value; }
        }
        public Point EndPoint
        {
            get { return _endPoint; }
        }
        #endregion
        #region Initialize

        /// <summary>
        /// Hooks the preview mouse handlers so they run before the ListBox's own click handling.
        /// Creates the two glow adorners once for reuse, and clears adorners when the application
        /// view model reports lost focus or a binding source updates.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            this.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            this.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
            this.PreviewMouseRightButtonDown += ReorderableListBox_PreviewMouseRightButtonDown;
            this.SelectionChanged += OnSelectionChanged;
            this.DragOver += new System.Windows.DragEventHandler(ReorderableListBox_DragOver);
            this.PreviewMouseMove += OnPreviewMouseMove;
            this.SourceUpdated+=ReorderableListBox_SourceUpdated;

            _glowEffectAdorner = new GlowAdorner(this, 70);
            _glowIndicator = new GlowAdorner(this, 2);

            ViewModel.AppVM.Instance.OnLostFocus += new EventHandler(Instance_OnLostFocus);
        }

        void Instance_OnLostFocus(object sender, EventArgs e)
        {
            this.ClearAdorner();
        }

       
        #endregion

        void ReorderableListBox_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {   
            this.ClearAdorner();

        }

        /// <summary>
        /// Runs when the list's own click handling selects the pressed item after
        /// OnPreviewMouseLeftButtonDown armed the drag.
        /// </summary>
        void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (_dragging && !_dragItemSelected)
            {

                if (this.SelectedIndex < 0)
                    return;

                var item = this.ItemContainerGenerator.ContainerFromIndex(this.SelectedIndex) as ListBoxItem;

                // An empty placeholder row cannot be dragged: the drag is cancelled and the
                // selection cleared before any adorner is built.
                if (!((FileForConvert)item.DataContext).IsNotEmpty)
                {
                    _dragging = false;
                    if (this.Items.Count > 0)
                        this.SelectedIndex = 0;
                    this.SelectedIndex = -1;
                    return;
                }

                _dragItemSelected = true;

                _originalItemIndex = this.SelectedIndex;

                if (item != null)
                {
                    // The item's top edge in list coordinates places the preview and glow bar over
                    // it before the first move; old adorners are removed first so only one preview
                    // exists.
                    Point itemPosition = item.TranslatePoint(new Point(0, 0), this);

                    RemoveAdorner(_overlayElement);
                    RemoveAdorner(_glowIndicator);

                    _overlayElement = new DropPreviewAdorner(this, item);

                    _glowIndicator.TopOffset = itemPosition.Y;

                    _overlayElement.TopOffset = itemPosition.Y;
                    _firstMove = true;
                }
            }
        }

        /// <summary>
        /// Arms a possible drag on every left press; the selection that follows decides which item
        /// is dragged.
        /// </summary>
        void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _dragging = true;
                // A press on the item that is already selected raises no selection change, so the
                // selection is cleared and the list's own click selects the item again.
                if (SelectedItem != null && GetItemByPoint(e.GetPosition(this)) == SelectedItem)
                    SelectedIndex = -1;
            }
        }

        /// <summary>
        /// A right press disarms the drag, so a later move or release does nothing.
        /// </summary>
        void ReorderableListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragging = false;
        }

        void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FinishDragging(e.GetPosition(this)); 
        }

        /// <summary>
        /// Removes both adorners on every call, even when no drag was armed. FinishedDragging is
        /// raised only when an item was picked and at least one move happened; its item is the one
        /// under the end point, or null outside any item.
        /// </summary>
        private void FinishDragging(Point endpoint)
        {
            RemoveAdorner(_glowIndicator);
            RemoveAdorner(_overlayElement);
            _overlayElement = null;
            if (_dragging && _dragItemSelected)
            {
                _dragging = false;
                _dragItemSelected = false;
                _endPoint = endpoint;
                //Raise the event
                if (!_firstMove)
                    if (_finishedDragging != null)
                        _finishedDragging(
                            this,
                           new FinishedDraggingEventArgs(GetItemByPoint(_endPoint)));

            }
            
        }

        /// <summary>
        /// Hit-tests the point and walks up the visual tree until an element is a container of this
        /// list, returning that container's data item. Returns null when nothing is hit, when the
        /// walk reaches the list itself, or when a parent is not a UIElement.
        /// </summary>
        private Object GetItemByPoint(Point point)
        {
            if ((InputHitTest(point) as UIElement) != null)
            {
                //Walk up the tree until we find our object
                var element = InputHitTest(point) as UIElement;
                Object obj = DependencyProperty.UnsetValue;

                while (obj == DependencyProperty.UnsetValue)
                {
                    if (element != null)
                    {
                        obj = this.ItemContainerGenerator.ItemFromContainer(element);
                        if (obj == DependencyProperty.UnsetValue)
                        {
                            element = VisualTreeHelper.GetParent(element) as UIElement;
                        }
                        if (element == this)
                        {
                            return null;
                        }
                    }
                    else
                        return null;
                }
                return obj == DependencyProperty.UnsetValue ? null : obj;
            }
            return null;
        }

        void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && _dragging)
            {
                // No preview exists until a non-empty item was picked, so moving with a press on
                // empty space does nothing.
                if (_overlayElement != null)
                {
                    //Start dragging if this is the first move
                    if (_firstMove)
                    {
                        // The adorners are added only now, so a click without movement never shows
                        // them.
                        AddAdorner(_glowIndicator);
                        AddAdorner(_overlayElement);

                        EventHandler<StartedDraggingEventArgs> handler = this._startedDragging;
                        if (handler != null)
                            handler(this, new StartedDraggingEventArgs(SelectedItem));
                        _firstMove = false;
                    }

                    Point position = e.GetPosition(this);

                    // Rows are treated as 70 pixels high: a pointer at Y = 155 gives row 2, so the
                    // glow bar snaps to 140 while the preview follows the exact Y.
                    double row = Math.Floor(position.Y / 70);


                    FileForConvert item = GetItemByPoint(position) as FileForConvert;

                    if (item != null)
                    {
                      int index =  ItemContainerGenerator.IndexFromContainer(ItemContainerGenerator.ContainerFromItem(item));

                      // The bar moves only over a data item whose index does not exceed the file
                      // count from FilesController; elsewhere it stays on its last row.
                      if ((index > FilesController.Instance.GetCountFiles()) == false)
                         _glowIndicator.TopOffset = row * 70;   
                    }

                 

                    _overlayElement.TopOffset = position.Y;
                }
            }
            else if (_dragging)
                FinishDragging(e.GetPosition(this));
        }

        public void ClearAdorner()
        {
            RemoveAdorner(_glowIndicator);
            RemoveAdorner(_overlayElement);

            _overlayElement = null;
        }

        /// <summary>
        /// IsSet tracks whether the adorner is in the layer, so adding it twice or removing one
        /// that was never added is skipped.
        /// </summary>
        private void AddAdorner(SimpleMovingAdorner adorner)
        {
            if (adorner != null && !adorner.IsSet)
            {
                AdornerLayer.Add(adorner);
                adorner.IsSet = true;
            }
        }
        private void RemoveAdorner(SimpleMovingAdorner adorner)
        {
            if (adorner != null)
            {
                if (adorner.IsSet)
                {
                    AdornerLayer.Remove(adorner);
                    adorner.IsSet = false;
                    adorner = null;
                }
            }
        }

        #region Implementation DRAG AND DROP
        void ReorderableListBox_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Only the ForceDragging path reacts here, and ForceDrag must be set beforehand. The
            // preview is centred on the pointer: at (200, 100) with a 60x40 preview it sits at
            // left 170, top 80.
            if (ForceDragging)
            {
                Point position = e.GetPosition(this);
                ForceDrag.TopOffset = position.Y - ForceDrag.RenderSize.Height / 2;
                ForceDrag.LeftOffset = position.X - ForceDrag.RenderSize.Width / 2;

                var item = this.InputHitTest(position) as Border;

                // Only a directly hit Border whose data is a non-empty FileForConvert gets the
                // glow; any other target removes it.
                if (item != null && item.DataContext is FileForConvert && ((FileForConvert)item.DataContext).IsNotEmpty)
                {
                    ListBoxItem container = this.ItemContainerGenerator.ContainerFromItem(item.DataContext) as ListBoxItem;

                    if (_currentGlowIndex != this.ItemContainerGenerator.IndexFromContainer(container))
                    {
                        _currentGlowIndex = this.Items.IndexOf(container);

                        // Subtracting the pointer's position inside the item from its position in
                        // the list gives the item's top. For example, pointer Y 155 lying 15 into
                        // the item puts the glow at 140.
                        Point itemPosition = this.TranslatePoint(position,container);

                        _glowEffectAdorner.TopOffset = position.Y - itemPosition.Y;

                        // Removing before adding keeps the glow in the layer only once.
                        RemoveGlowEffect();

                        AddGlowEffect();
                    }
                }
                else
                    RemoveGlowEffect();
            }


        }

        /// <summary>
        /// Removes the glow only if the layer lists it among this control's adorners.
        /// </summary>
        private void RemoveGlowEffect()
        {
            var adorners = AdornerLayer.GetAdorners(this);
            if (adorners != null && adorners.Contains(_glowEffectAdorner))
                AdornerLayer.Remove(_glowEffectAdorner);
        }

        private void AddGlowEffect()
        {
            AdornerLayer.Add(_glowEffectAdorner);
        }

        #endregion


        /// <summary>
        /// Switches on the drag-and-drop handling in ReorderableListBox_DragOver; set from outside
        /// together with ForceDrag.
        /// </summary>
        public bool ForceDragging
        {
            get;
            set;
        }

        internal FilePreviewAdorner ForceDrag
        {
            get;
            set;
        }

        /// <summary>
        /// Ends the ForceDragging path by taking both of its adorners out of the layer.
        /// </summary>
        internal void Dropped()
        {
            AdornerLayer.Remove(ForceDrag);
            AdornerLayer.Remove(_glowEffectAdorner);
        }
    }
}
