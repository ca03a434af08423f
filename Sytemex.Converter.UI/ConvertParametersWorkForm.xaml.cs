/*
 * Code-behind for the conversion-parameters panel. It binds to a new ConvertParametersWorkFormVM,
 * copies mouse hover over device toggle buttons into the bound Device's IsMouseOver flag, and
 * turns wheel movement into scrolling of the device scroll bar.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Sytemex.Converter.UI.Model;
using Sytemex.Converter.UI.ViewModel;

namespace Sytemex.Converter.UI
{
    public partial class ConvertParametersWorkForm : UserControl
    {
        private ConvertParametersWorkFormVM _convertParametersVM;

        #region ctor

        public ConvertParametersWorkForm()
        {
            InitializeComponent();
            _convertParametersVM = new ConvertParametersWorkFormVM();
            DataContext = _convertParametersVM;
        }

        #endregion

        /// <summary>
        /// Ignores senders that are not toggle buttons and buttons whose data context is not a
        /// Device; the leave handler below clears the same flag.
        /// </summary>
        private void btnDevice_MouseEnter(object sender, MouseEventArgs e)
        {
            var toggleButton = sender as ToggleButton;
            if(toggleButton == null)
                return;

            var dataContext = toggleButton.DataContext;
            if (dataContext == null)
                return;
            var deviceItem = dataContext as Device;
            if (deviceItem != null)
            {
                deviceItem.IsMouseOver = true;
            }
        }

        private void btnDevice_MouseLeave(object sender, MouseEventArgs e)
        {
            var toggleButton = sender as ToggleButton;
            if (toggleButton == null)
                return;

            var dataContext = toggleButton.DataContext;
            if (dataContext == null)
                return;
            var deviceItem = dataContext as Device;
            if (deviceItem != null)
            {
                deviceItem.IsMouseOver = false;
            }
        }

        /// <summary>
        /// While a ComboBox holds mouse capture, for example with its drop-down open, the wheel is
        /// left to it and the device list does not scroll.
        /// </summary>
        private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.MouseDevice.Captured is ComboBox)
                return;

            // Scrolling goes opposite to Delta: one wheel notch up, with a Delta of 120, lowers
            // Value by 120.
            scrollBarDevices.Value -= e.Delta;
        }
    }
}
