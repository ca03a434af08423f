/*
 * Event data for the end of a drag, holding the item given as AfterItem, unchanged and read-only.
 */
using System;

namespace Sytemex.Converter.UI.Model
{
    public class FinishedDraggingEventArgs : EventArgs
    {
        private object _afterItem;
        public object AfterItem
        {
            get { return _afterItem; }
        }

        public FinishedDraggingEventArgs(object afterItem)
            : base()
        {
            _afterItem = afterItem;
        }
    }
}
