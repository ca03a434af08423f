/*
 * Event data for the start of a drag, holding the dragged item as given and read-only.
 */
using System;

namespace Sytemex.Converter.UI.Model
{
    public class StartedDraggingEventArgs : EventArgs
    {
        private object _item;
        public object DraggingItem
        {
            get { return _item; }
        }

        public StartedDraggingEventArgs(object item)
            : base()
        {
            _item = item;
        }
    }
}
