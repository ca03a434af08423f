using System;
using System.Collections.ObjectModel;
using System.Windows;
using Sytemex.Converter.UI.ViewModel;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Panel under a device list that shows the pressed device's items, its quality and, for a
    /// format item, the custom settings. One expander serves every device of a list.
    /// </summary>
    public class DeviceExpander : ViewModelBase
    {
        #region fields

        private Device _currentDevice;
        private ReadOnlyCollection<DeviceItemBase> _items;
        private bool _isExpanded;

        #endregion

        #region public properties

        /// <summary>
        /// Device whose items are shown; set by the device when its button is pressed, which also
        /// chooses the device's selected item.
        /// </summary>
        public Device CurrentDevice
        {
            get { return _currentDevice; }
            set
            {
                _currentDevice = value;
                _items = value == null ? null : value.Items;
                if (value != null)
                    DeviceManager.Instance.SelectedDeviceItem = value.SelectedDeviceItem;
                // The list is replaced before its selection is read again.
                OnPropertyChanged("Items");
                RefreshExpanderData();
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            private set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Kept from CurrentDevice, so the list is not rebuilt on every refresh.
        /// </summary>
        public ReadOnlyCollection<DeviceItemBase> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Choosing an item keeps it on its device and makes it the item to convert to.
        /// </summary>
        public DeviceItemBase SelectedDeviceItem
        {
            get { return _currentDevice == null ? null : _currentDevice.SelectedDeviceItem; }
            set
            {
                if (_currentDevice == null || value == null)
                    return;
                _currentDevice.SelectedDeviceItem = value;
                DeviceManager.Instance.SelectedDeviceItem = value;
                RefreshExpanderData();
            }
        }

        /// <summary>
        /// The device's quality ( 1 - low, 2 - normal, 3 - high ).
        /// </summary>
        public int SelectedQuality
        {
            get { return _currentDevice == null ? 0 : _currentDevice.SelectedQuality; }
            set
            {
                if (_currentDevice != null)
                    _currentDevice.SelectedQuality = value;
            }
        }

        #endregion

        #region custom settings of a format item

        private DeviceItemFormat Format
        {
            get { return SelectedDeviceItem as DeviceItemFormat; }
        }

        public Visibility CustomSettingsVisibility
        {
            get { return Format == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        public VideoEncoder CustomVideoCodec
        {
            get { return Format == null ? null : Format.CustomVideoCodec; }
            set { if (Format != null) Format.CustomVideoCodec = value; }
        }

        public VideoFrameRate CustomVideoFrameRate
        {
            get { return Format == null ? null : Format.CustomVideoFrameRate; }
            set { if (Format != null) Format.CustomVideoFrameRate = value; }
        }

        public VideoBitrate CustomVideoBitrate
        {
            get { return Format == null ? null : Format.CustomVideoBitrate; }
            set { if (Format != null) Format.CustomVideoBitrate = value; }
        }

        public AudioEncoder CustomAudioEncoder
        {
            get { return Format == null ? null : Format.CustomAudioEncoder; }
            set { if (Format != null) Format.CustomAudioEncoder = value; }
        }

        public AudioSampleRate CustomAudioSampleRate
        {
            get { return Format == null ? null : Format.CustomAudioSampleRate; }
            set { if (Format != null) Format.CustomAudioSampleRate = value; }
        }

        public AudioBitrate CustomAudioBitrate
        {
            get { return Format == null ? null : Format.CustomAudioBitrate; }
            set { if (Format != null) Format.CustomAudioBitrate = value; }
        }

        public AudioChannel CustomAudioChannel
        {
            get { return Format == null ? null : Format.CustomAudioChannel; }
            set { if (Format != null) Format.CustomAudioChannel = value; }
        }

        public bool IsCustomAudioWithSound
        {
            get { return Format != null && Format.IsCustomAudioWithSound; }
            set { if (Format != null) Format.IsCustomAudioWithSound = value; }
        }

        public int CustomFrameSizeWidth
        {
            get { return Format == null ? 0 : Format.CustomFrameSizeWidth; }
            set { if (Format != null) Format.CustomFrameSizeWidth = value; }
        }

        public int CustomFrameSizeHeight
        {
            get { return Format == null ? 0 : Format.CustomFrameSizeHeight; }
            set { if (Format != null) Format.CustomFrameSizeHeight = value; }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Open while the current device's button stays pressed.
        /// </summary>
        internal void RefreshIsExpanded()
        {
            IsExpanded = _currentDevice != null && _currentDevice.IsPressedButton;
        }

        /// <summary>
        /// Rereads every shown value from the current device and item; an empty name tells the
        /// bindings that all properties changed.
        /// </summary>
        internal void RefreshExpanderData()
        {
            OnPropertyChanged(String.Empty);
        }

        #endregion
    }
}
