using System;
using System.Windows;
using Sytemex.Converter.UI.Properties;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Summary: Objekt przechowuje informacje na temat konfiguracji produktu
    /// </summary>
    public class DeviceItemFormat : DeviceItemBase
    {

      #region Privates
        /// <summary>
        /// Shared across all instances: the last custom width and height set on any format become
        /// the fallback for formats with no stored size.
        /// </summary>
        static int _lastHeight;
        static int _lastWidth;
        VideoEncoder _customVideoCodec;
        VideoFrameRate _customVideoFrameRate;
        VideoBitrate _customVideoBitrate;
        AudioEncoder _customAudioEncoder;
        AudioSampleRate _customAudioSampleRate;
        AudioBitrate _customAudioBitrate;
        AudioChannel _customAudioChannel;
        int _customFrameSizeWidth;
        int _customFrameSizeHeight;
        bool _isCustomAudioWithSound = true; //Domyslnie zawsze 
      #endregion

        public DeviceItemFormat() : base(){}

        public DeviceItemFormat(DeviceItemInfo deviceItemInfo, Device parentDevice)
        {
            _parentDevice = parentDevice;
            _deviceItemInfo = deviceItemInfo;
            InitializeDeviceItemFormat();
        }

        private string GetName()
        {
            return _deviceItemInfo.DeviceItemName;
        }

        #region public properties
        /// <summary>
        /// Property -> VideoEncoder which is taken, when user do not change setting or 
        /// if format was editable 
        /// </summary>
        public VideoEncoder CustomVideoCodec { get { if (_customVideoCodec == null)
                                                        _customVideoCodec = VideoEncoder.VideoEncoderAuto;
                                                     return _customVideoCodec; } 
                                         set { _customVideoCodec = value; } }
        /// <summary>
        /// VideoFrameRate which is taken, when user do not change setting or 
        /// if format was editable 
        /// </summary>
        public VideoFrameRate CustomVideoFrameRate { get { if (_customVideoFrameRate == null)
                                                              _customVideoFrameRate = VideoFrameRate.VideoFrameRateAuto;
                                                           return _customVideoFrameRate; } 
                                         set { _customVideoFrameRate = value; } }
        /// <summary>
        /// VideoBitrate which is taken, when user do not change setting or 
        /// if format was editable 
        /// </summary>
        public VideoBitrate CustomVideoBitrate { get { if (_customVideoBitrate == null)
                                                          _customVideoBitrate = Sytemex.Converter.UI.Model.VideoBitrate.VideoBitrateAuto;
                                                       return _customVideoBitrate; } 
                                         set { _customVideoBitrate = value; } }
        /// <summary>
        /// Property which say's if video has be converted with sound
        /// </summary>
        public bool IsCustomAudioWithSound { get { return _isCustomAudioWithSound; } 
                                         set { _isCustomAudioWithSound = value; } }
        /// <summary>
        /// AudioEncoder which is taken, when user do not change setting or 
        /// if format was editable 
        /// </summary>
        public AudioEncoder CustomAudioEncoder { get { if (_customAudioEncoder == null)
                                                           _customAudioEncoder = AudioEncoder.AudioEncoderAuto;
                                                        return _customAudioEncoder; } 
                                         set { _customAudioEncoder = value; } }
        /// <summary>
        /// AudioSampleRate which is taken, when user do not change setting or 
        /// if format was editable 
        /// </summary>
        public AudioSampleRate CustomAudioSampleRate { get { if (_customAudioSampleRate == null)
                                                                 _customAudioSampleRate = AudioSampleRate.AudioSampleRateAuto;
                                                              return _customAudioSampleRate; } 
                                         set { _customAudioSampleRate = value; } }
        /// <summary>
        /// AudioBitrate which is taken, when user do not change setting or 
        /// if format was editable 
        /// </summary>
        public AudioBitrate CustomAudioBitrate { get { if (_customAudioBitrate == null)
                                                          _customAudioBitrate = Sytemex.Converter.UI.Model.AudioBitrate.AudioBitrateAuto;
                                                       return _customAudioBitrate; } 
                                         set { _customAudioBitrate = value; } }
        /// <summary>
        /// AudioChannel which is taken, when user do not change setting or 
        /// if format was editable 
        /// </summary>
        public AudioChannel CustomAudioChannel { get { if (_customAudioChannel == null)
                                                           _customAudioChannel = AudioChannel.AudioChannelAuto;
                                                        return _customAudioChannel; } 
                                         set { _customAudioChannel = value; } }
        /// <summary>
        /// User custome FrameSizeWidth if user didn't change this value it's take default value
        /// </summary>
        public int CustomFrameSizeWidth { get { return _customFrameSizeWidth; } 
                                          set { if (_customFrameSizeWidth != value)
                                                    _customFrameSizeWidth = value;
                                                // The shared last value is updated even when the
                                                // value did not change, so any assignment makes this
                                                // the most recent size.
                                                _lastWidth = _customFrameSizeWidth; } }
        /// <summary>
        /// User custome FrameSizeHeight if user didn't change this value it's take default value
        /// </summary>
        public int CustomFrameSizeHeight { get { return _customFrameSizeHeight; }
                                           set { if (_customFrameSizeHeight != value)
                                                    _customFrameSizeHeight = value;
                                                 _lastHeight = _customFrameSizeHeight; }
        }
      #endregion

        /// <summary>
        /// Implements parent Initialize which sets up the format settings
        /// </summary>
        public override void Initialize() { InitializeDeviceItemFormat(); }

        /// <summary>
        /// A format item shows the button image of its format.
        /// </summary>
        public override void GetImage() { _itemImage = _parentDevice.ButtonImage; }

        #region Private
        /// <summary>
        /// Width and height must be resolved before copying them into the base properties; the rest
        /// copies each custom setting, or its Auto default, into the base fields.
        /// </summary>
        private void InitializeDeviceItemFormat()
        {
            //Name
            this.Name = GetName();
            //Frame size 
            TrySetCustomWidth();
            TrySetCustomHeight();
            Size = "";
            this.Width = this.CustomFrameSizeWidth;
            this.Height = this.CustomFrameSizeHeight;
            this.VideoFormat = "";
            this.AudioFormat = "";
            
            
            //FileExtencion
            this.FileExtension = this._parentDevice.BaseFileExt;
            //Bitrate
            this.AudioBitrate = CustomAudioBitrate.Bitrate;
            this.VideoBitrate = CustomVideoBitrate.Bitrate;
            //Video codec
            this.VideoCodec = CustomVideoCodec.VideoEncoderCodeString;
            //FrameRate
            this.FrameRate = CustomVideoFrameRate.FrameRate;
            //Sound
            this.HasSound = this.IsCustomAudioWithSound;
            //Sample rate
            this.SampleRate = CustomAudioSampleRate.SampleRate;
            //Number of chanels
            this.AudioChannels = CustomAudioChannel.Channels;
            //Audio codec
            this.AudioCodec = CustomAudioEncoder.AudioEncoderString;
           // The "original frame" entry keeps the source size, flagged here so later code can skip
           // resizing.
           this.IsSameSize =  Name == Resources.FormatSettingsOriginalFrame;
        }

        public bool IsSameSize { get; set; }

        #region private methods

        /// <summary>
        /// Order of fallbacks: the original entry always takes the first file's width; others use
        /// the stored setting, then the last width set on any format, then the first file's width.
        /// </summary>
        private void TrySetCustomWidth()
        {
            if (Name == Resources.FormatSettingsOriginalFrame)
            {
                _customFrameSizeWidth = GetOriginalWidth();
            }
            else
            {
                _customFrameSizeWidth= GetIntSetting("SizeWidth");
                if (_customFrameSizeWidth == -1)
                    this._customFrameSizeWidth = (_lastWidth == 0 ? GetOriginalWidth(): _lastWidth);
            }
        }

        /// <summary>
        /// Returns -1 when the setting is missing, empty or not an integer, so -1 serves as "not
        /// set".
        /// </summary>
        private int GetIntSetting(string settingName)
        {
            var settingStr =   GetSettingItem(settingName);

            if (string.IsNullOrEmpty(settingStr))
                return -1;

            int value;

            if (int.TryParse(settingStr, out value))
                return value;

            return -1;
        }


        private void TrySetCustomHeight()
        {
            if (Name == Resources.FormatSettingsOriginalFrame)
            {
                _customFrameSizeHeight = GetOriginalHeight();
            }
            else
            {
                _customFrameSizeHeight = GetIntSetting("SizeHeight");
                if (_customFrameSizeHeight == -1)
                    this._customFrameSizeHeight = (_lastHeight == 0 ? GetOriginalHeight() : _lastHeight);
            }
        }

        /// <summary>
        /// Reads the first file in the list; returns 0 when the collection is null or empty, or the
        /// first entry is null or empty.
        /// </summary>
        private static int GetOriginalWidth()
        {
            if (FilesController.Instance.FileForConvertCollection != null
               && FilesController.Instance.FileForConvertCollection.Count > 0
               && FilesController.Instance.FileForConvertCollection[0] != null
               && FilesController.Instance.FileForConvertCollection[0].IsNotEmpty)
                return FilesController.Instance.FileForConvertCollection[0].VideoOriginalWidth;
            else
                return 0;
        }

        private static int GetOriginalHeight()
        {
            if (FilesController.Instance.FileForConvertCollection != null
               && FilesController.Instance.FileForConvertCollection.Count > 0
               && FilesController.Instance.FileForConvertCollection[0] != null
               && FilesController.Instance.FileForConvertCollection[0].IsNotEmpty)
                return FilesController.Instance.FileForConvertCollection[0].VideoOriginalHeight;
            else
                return 0;
        }
        #endregion
    }
        #endregion

}
