/*
 * Device that supplies its button image lazily. The first read of ButtonImage builds a bitmap from
 * the device's configured absolute path, or from a relative fallback image when no path is set.
 * Later reads return the same cached bitmap.
 */
using System;
using System.Windows.Media.Imaging;


namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Summary: Object which has to represent on of items used in setting current device for converting
    /// </summary>
    public class DeviceExt : Device
    {
        BitmapImage _buttonImage;

        public DeviceExt() : base() { }
        public DeviceExt(DeviceInfo deviceInfo) : base(deviceInfo) { }
        public DeviceExt(DeviceInfo deviceInfo, bool generateItemsByFrameSizeCollection)
            : base(deviceInfo, generateItemsByFrameSizeCollection) { }

        #region Properties
        public override BitmapImage ButtonImage
        {
            get
            {
                // Built once; a path changed afterwards is not picked up.
                if (_buttonImage == null)
                    SetButtonImage();

                return _buttonImage;
            }

        }
        #endregion

        #region Private Methods
        private void SetButtonImage()
        {
            if (!string.IsNullOrEmpty(this._deviceInfo.PathButtonImage))
            {
                _buttonImage = new BitmapImage();

                _buttonImage.BeginInit();
                // Only the top-left 66x65 pixel region of the source image is used, in both
                // branches.
                _buttonImage.SourceRect = new System.Windows.Int32Rect(0, 0, 66, 65);
                _buttonImage.UriSource = new Uri(_deviceInfo.PathButtonImage, UriKind.Absolute);
                _buttonImage.EndInit();
            }
            else
            {
                _buttonImage = new BitmapImage();

                _buttonImage.BeginInit();
                _buttonImage.SourceRect = new System.Windows.Int32Rect(0, 0, 66, 65);
                _buttonImage.UriSource = new Uri(@"../Resources/Images/button_apple_n.png", UriKind.Relative);
                _buttonImage.EndInit();
            }
        }
        #endregion
    }
}
