using Sytemex.Converter.UI.Model;

namespace Sytemex.Converter.UI.ViewModel
{
    /// <summary>
    /// Device and format lists of the parameters screen, each with the expander that shows the
    /// pressed device's items and settings.
    /// </summary>
    public class ConvertParametersWorkFormVM : ViewModelBase
    {
        #region fields

        private Device[] _devices;
        private Device[] _formats;
        private DeviceExpander _devicesExpander = new DeviceExpander();
        private DeviceExpander _formatsExpander = new DeviceExpander();

        #endregion

        #region ctor

        public ConvertParametersWorkFormVM()
        {
            _devices = DeviceManager.Instance.GetAllDevices();
            _formats = DeviceManager.Instance.GetAllFormats();
            SetExpander(_devices, _devicesExpander);
            SetExpander(_formats, _formatsExpander);
        }

        #endregion

        #region public properties

        public Device[] Devices
        {
            get { return _devices; }
        }

        public Device[] Formats
        {
            get { return _formats; }
        }

        public DeviceExpander DevicesExpander
        {
            get { return _devicesExpander; }
        }

        public DeviceExpander FormatsExpander
        {
            get { return _formatsExpander; }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Numbers the devices in their panel and gives them the list's expander.
        /// </summary>
        private static void SetExpander(Device[] devices, DeviceExpander expander)
        {
            for (int i = 0; i < devices.Length; i++)
            {
                devices[i].Index = i;
                devices[i].Expander = expander;
            }
        }

        #endregion
    }
}
