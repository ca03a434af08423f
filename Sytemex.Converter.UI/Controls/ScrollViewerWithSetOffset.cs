/*
 * Exposes the vertical scroll position as a property that can be read or set, and announces a
 * change after a wheel-down scroll. Until a scroll info is attached, reads give zero and writes
 * are dropped.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;

namespace Sytemex.Converter.UI.Controls
{
    public class ScrollViewerWithSetOffset : ScrollViewer, INotifyPropertyChanged
    {
        public ScrollViewerWithSetOffset() : base() { }

        public void SetVerticalOffset(double value)
        {
            ScrollInfo.SetVerticalOffset(value);
        }

        public double ScrollVerticalOffset
        {
            get
            {
                // Zero before a scroll info exists, so a binding always gets a number.
                return ScrollInfo == null
                    ? 0
                    : ScrollInfo.VerticalOffset;
            }
            set
            {
                if (ScrollInfo == null)
                    return;
                ScrollInfo.SetVerticalOffset(value);
            }
        }
        public void MouseWheelDown()
        {
            if (ScrollInfo == null)
                return;
            ScrollInfo.MouseWheelDown();
            // The wheel step bypasses the property setter, so its change is raised here for any
            // binding on ScrollVerticalOffset.
            OnPropertyChanged("ScrollVerticalOffset");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
