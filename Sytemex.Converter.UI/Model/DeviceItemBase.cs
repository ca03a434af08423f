using System;
using System.Windows.Media.Imaging;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Represent item of the device
    /// </summary>
    public abstract class DeviceItemBase
    {
        #region Set it in the inherited classes
        /// <summary>
        /// Filled lazily by GetImage through ItemImage.
        /// </summary>
        protected BitmapImage _itemImage;
        /// <summary>
        /// Device that should be selected, when user select this item.
        /// </summary>
        protected Device _parentDevice;
        /// <summary>
        /// Contain info about this item in XML file.
        /// </summary>
        protected DeviceItemInfo _deviceItemInfo;
        #endregion
        #region Must implement in the inherited classes
        /// <summary>
        /// Create image for the item.
        /// </summary>
        public abstract void GetImage();
        /// <summary>
        /// Initialize properties of this item
        /// </summary>
        public abstract void Initialize();
        #endregion
        #region Internal properties
        /// <summary>
        /// Null unless an inherited class sets _parentDevice. AudioExtension and SelectedQuality
        /// read through it too.
        /// </summary>
        internal Device ParentDevice
        {
            get { return _parentDevice; }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Output file name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Output file size.
        /// </summary>
        public string Size { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string VideoFormat { get; set; }
        public string AudioFormat { get; set; }
        public string FileExtension { get; set; }
        public int AudioBitrate { get; set; }
        public int VideoBitrate { get; set; }
        public string VideoCodec { get; set; }
        public string AudioCodec { get; set; }
        public int FrameRate { get; set; }
        public bool HasSound { get; set; }
        public double SampleRate { get; set; }
        public int AudioChannels { get; set; }
        public BitmapImage ItemImage
        {
            get
            {
                // GetImage must assign _itemImage, otherwise it runs again on every read.
                if (_itemImage == null) GetImage();
                return _itemImage;
            }
        }
        public string AudioExtension
        {
            get
            {
                // Throws NullReferenceException when _parentDevice has not been set.
                return _parentDevice.AudioExtension;
            }
        }
        public int SelectedQuality
        {
            get
            {
                return _parentDevice.SelectedQuality;
            }
        }
        #endregion
        #region Override methods
        public override bool Equals(object obj)
        {
            // Equality is by Name, and only when obj is a DeviceItemNormal.
            if (Object.ReferenceEquals(this, obj))
                return true;
            DeviceItemNormal deviceItem = obj as DeviceItemNormal;
            if (deviceItem == null) return false;
            return this.Name == deviceItem.Name;
        }
        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }
        public override string ToString()
        {
            return Name;
        }
        #endregion
        #region Protected helper methods
        /// <summary>
        /// Return setting for the device item from the xml settings file.
        /// </summary>
        /// <param name="itemName">setting item name</param>
        /// <returns>Return value or empty string.</returns>
        protected string GetSettingItem(string itemName)
        {
            // An item without XML info reads every setting as an empty string.
            if (_deviceItemInfo == null) return String.Empty;
            DeviceSetting deviceSetting = _deviceItemInfo.GetSetting(itemName);
            if (deviceSetting == null) return String.Empty;
            return deviceSetting.Value;
        }
        /// <summary>
        /// Return setting for the device item from the xml settings file.
        /// </summary>
        /// <param name="itemName">setting item name</param>
        /// <returns>Return value or "N/A".</returns>
        protected string GetSettingItemOrNA(string itemName)
        {
            string settingValue = GetSettingItem(itemName);
            // Both a missing setting and one stored as empty show as "N/A".
            if (string.IsNullOrEmpty(settingValue)) return "N/A";
            return settingValue;
        }
        #endregion
    }
}
