/*
 * Builds conversion parameters for the selected device item and follows one file through its
 * conversion. GetTaskManager picks one of a fixed set of shared manager instances from the current
 * selection and join setting; the caller then hands it a file with SetFileForConvert, lets it fill
 * the converter's output options, and feeds it progress and completion events. Subclasses override
 * CreateConversionParameters to adjust the defaults built here and OnCompleted to post-process the
 * result. Because the instances are static and reused, the current file and the completion flag
 * carry over from one conversion to the next until they are replaced.
 */
using System;
using CAVEditLib;
using Sytemex.Converter.UI.Properties;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Create and handle conversion tasks for user selected device.
    /// </summary>
    abstract class ConversionTaskManager
    {
        #region Constants
        /// <summary>
        /// The three constants below are the quality choices stored on the device; the next three
        /// are the matching QualityScale values, paired by name in GetQuality.
        /// </summary>
        private const int SELECTED_LOW_QUALITY = 1;
        private const int SELECTED_NORMAL_QUALITY = 2;
        private const int SELECTED_HIGH_QUALITY = 3;
        private const int LOW_QUALITY = 23;
        private const int NORMAL_QUALITY = 12;
        private const int HIGH_QUALITY = 5;
        #endregion
        #region Fields
        protected FileForConvert _file;
        /// <summary>
        /// Set by OnCompleted and OnCompletedError; nothing in this class clears it.
        /// </summary>
        protected bool _isConversionComplete;
        #endregion
        #region Internal properties
        internal virtual bool IsConversionComplete
        {
            get { return _isConversionComplete; }
        }
        #endregion
        #region Internal methods
        /// <summary>
        /// Does nothing until a file is set; a converter whose input has no video stream passes a
        /// null stream, and CreateConversionParameters then uses the item's own frame size.
        /// </summary>
        internal virtual void SetOutputOptions(ICAVConverter converter, OutputVideoOptions options)
        {
            if (_file == null || converter == null) return;
            CVideoStreamInfo videoStream = converter.AVPrope.VideoStreamCount > 0 
                                               ? converter.AVPrope.FirstVideoStreamInfo 
                                               : null;
            FillOutputOptions(options, _file, videoStream);
            // Runs after the parameters are set, so it sees the sample rate they left on the
            // converter.
            AdjustSampleRate(converter.OutputOptions, converter.AVPrope.FirstAudioStreamInfo);

        }
        /// <summary>
        /// _file must already be set with SetFileForConvert, because it is used without a null
        /// check.
        /// </summary>
        internal virtual void OnCompleted()
        {
            _isConversionComplete = true;
            _file.IsConverted = true;
        }
        /// <summary>
        /// The file keeps its error and stops converting but is not marked as converted, while the
        /// manager still counts the task as complete.
        /// </summary>
        internal virtual void OnCompletedError(string error)
        {
            _file.SetError(error);
            _file.IsConverting = false;
            Logger.Instance.WriteError("OnTerminateInfo()", "***File load error: " + error);
            _isConversionComplete = true;
        }
        internal virtual bool OnAllCompleted()
        {
            return true;
        }
        internal virtual void SetFileForConvert(FileForConvert file)
        {
            _file = file;
        }
        /// <summary>
        /// Progress with a negative task index, or for a file already marked converted, is dropped,
        /// so late events cannot change a finished file.
        /// </summary>
        internal virtual void OnProgressInfo(ICProgressInfo progressInfo)
        {
            int taskIndex = progressInfo.TaskIndex;
            if (taskIndex < 0) return;
            if (_file == null || _file.IsConverted) return;
            SetConvertedPercent(progressInfo);
            _file.IsConverting = true;
        }
        protected virtual void SetConvertedPercent(ICProgressInfo progressInfo)
        {
            long currentDuration = progressInfo.CurrentDuration;
            long allDuration = progressInfo.TotalDuration;
            // The product and the quotient are whole numbers, so fractions are cut off: 50 of 200
            // gives 25, and 1 of 3 gives 33.
            double percentConvert = (currentDuration * 100) / allDuration;
            // Values outside 0 to 400 show as 1.
            if (percentConvert > 400 || percentConvert < 0) percentConvert = 1;
            _file.PercentConverted = percentConvert;
        }
        /// <summary>
        /// A device item must be selected, since Initialize is called on it without a null check;
        /// the item is re-initialized here so its current settings are read.
        /// </summary>
        protected virtual OutputFileParameters CreateConversionParameters(FileForConvert file, CVideoStreamInfo videoStream)
        {
            DeviceItemBase item = DeviceManager.Instance.SelectedDeviceItem;
            DeviceItemFormat format = item as DeviceItemFormat;
            item.Initialize();
            #region detect should rescale
            // Only the "original frame" format keeps the source size, and only when files are not
            // being joined; every other case rescales.
            bool shouldRescale = true;
            if (format != null && format.Name == Resources.FormatSettingsOriginalFrame &&
                !VideoRenderer.Instance.IsNeedJoinFiles) shouldRescale = false;

            #endregion
            FrameSize frameSize;
            FrameSize frameSizeRecommended;
            // The item's size is fitted to the source size; if ScalingModule.Scale returns null,
            // the recommended size is based on the item's size instead.
            if (videoStream != null)
            {
                frameSize = ScalingModule.Scale(item.Width, item.Height,
                                                                      videoStream.Width, videoStream.Height);
                frameSizeRecommended = frameSize == null
                                           ? ScalingModule.Recommend(new FrameSize(item.Width, item.Height))
                                           : ScalingModule.Recommend(frameSize);
            }
            else
                frameSize = frameSizeRecommended = new FrameSize(item.Width, item.Height);
            // Bitrates are multiplied by 1024, so an item bitrate of 128 becomes 131072; items
            // that are not format items get empty encoder strings and use their own name as the
            // device name.
            return new OutputFileParameters
            {
                VideoEncoder = format == null ? String.Empty : format.CustomVideoCodec.VideoEncoderString,
                AudioEncoder = format == null ? String.Empty : format.CustomAudioEncoder.AudioEncoderValue,
                AudioBitrate = item.AudioBitrate * 1024,
                VideoBitrate = item.VideoBitrate * 1024,
                FrameRate = item.FrameRate,
                AudioSampleRate = (int)item.SampleRate,
                AudioChannels = item.AudioChannels,
                IsNoAudio = !item.HasSound,
                OutputFileType = item.FileExtension,
                AudioVolume = 256,                   //normal sound. If you want to change volume, then change this value.
                DeviceName = format == null ? item.Name : item.ParentDevice.DeviceName,
                IsCustom = false,
                OutputFolder = VideoRenderer.Instance.OutputDirectory,
                VideoName = file.NameVideo,
                IsUseMp4Extension = item.FileExtension.ToUpperInvariant() == ".AVI" ? true : false,
                FrameSize = frameSize,
                FrameSizeRecommended = frameSizeRecommended,
                TargetType = COptionTargetType.tg_OTHERS,
                QualityScale = GetQuality(item.SelectedQuality),
                ShouldRescale = shouldRescale,
            };
        }
        /// <summary>
        /// Instances are created once and shared; GetTaskManager refers to them by index, so
        /// reordering this array changes which manager each rule returns.
        /// </summary>
        private static ConversionTaskManager[] _managers = new ConversionTaskManager[] {
                                                                                          new CTMSplit(),
                                                                                          new CTMYoutube(),
                                                                                          new CTMAvi(),
                                                                                          new CTMFormat(),
                                                                                          new CTMDefault(),
                                                                                          new CTM3gp(),
                                                                                          new CTMFlash(),
                                                                                          new CTMDvd(),
                                                                                          new CTMAudioExtraction(),
                                                                                          new CTMWMV(),
                                                                                          new CTMMpeg()
                                                                                      };
        /// <summary>
        /// The base manager has no state to reset; subclasses can override this.
        /// </summary>
        internal virtual void ResetState()
        {
        }
        internal static ConversionTaskManager GetTaskManager()
        {
            return GetTaskManager(false);
        }
        /// <summary>
        /// Rules are checked in order and the first match wins, so a format item with the .AVI
        /// extension gets the AVI manager even if its parent device is MP3 or WAV; matching ignores
        /// the extension's letter case. Returns null when no device item is selected.
        /// </summary>
        internal static ConversionTaskManager GetTaskManager(bool ignoreJoin)
        {
            if (DeviceManager.Instance.SelectedDeviceItem == null) return null;
            #region With join
            // Joining wins over every other rule unless ignoreJoin is set. Youtube
            // comes next, before any extension check.
            if (VideoRenderer.Instance.IsNeedJoinFiles && !ignoreJoin) return _managers[0];
            #endregion
            #region Youtube
            if (DeviceManager.Instance.IsSelectedDeviceYoutube) return _managers[1];
            #endregion
            #region AVI Format
            if (DeviceManager.Instance.SelectedDeviceItem.FileExtension.ToUpperInvariant() == ".AVI" &&
                DeviceManager.Instance.SelectedDeviceItem is DeviceItemFormat) return _managers[2];
            #endregion
            #region 3GP Format
            if (DeviceManager.Instance.SelectedDeviceItem.FileExtension.ToUpperInvariant() == ".3GP" &&
                DeviceManager.Instance.SelectedDeviceItem is DeviceItemFormat) return _managers[5];
            #endregion
            #region FLASH Format
            if (DeviceManager.Instance.SelectedDeviceItem.FileExtension.ToUpperInvariant() == ".SWF" &&
                DeviceManager.Instance.SelectedDeviceItem is DeviceItemFormat) return _managers[6];
            #endregion
            #region DVD Format
            if (DeviceManager.Instance.SelectedDeviceItem.FileExtension.ToUpperInvariant() == ".DVD" &&
                DeviceManager.Instance.SelectedDeviceItem is DeviceItemFormat) return _managers[7];
            #endregion
            #region WMV Format
            if (DeviceManager.Instance.SelectedDeviceItem.FileExtension.ToUpperInvariant() == ".WMV" &&
                DeviceManager.Instance.SelectedDeviceItem is DeviceItemFormat) return _managers[9];
            #endregion
            #region MPEG2 Format
            if (DeviceManager.Instance.SelectedDeviceItem.FileExtension.ToUpperInvariant() == ".MPG" &&
                DeviceManager.Instance.SelectedDeviceItem is DeviceItemFormat) return _managers[10];
            #endregion
            #region Audio convert
            // Reached only by items that matched no extension above; the parent device's name
            // decides audio extraction, again ignoring case.
            string parentDeviceNameUpper = DeviceManager.Instance.SelectedDeviceItem.ParentDevice.DeviceName.ToUpperInvariant();
            if (parentDeviceNameUpper == "MP3" || parentDeviceNameUpper == "WAV") return _managers[8];
            #endregion
            #region Normal convert for formats
            // Any other format item gets the format manager, and everything left gets the default
            // one.
            if (DeviceManager.Instance.SelectedDeviceItem is DeviceItemFormat) return _managers[3];
            #endregion
            #region Normal convert
            return _managers[4];
            #endregion
        }
        #endregion
        #region Private methods
        private void FillOutputOptions(OutputVideoOptions optionsSetter, FileForConvert file, CVideoStreamInfo videoStream)
        {
            optionsSetter.SetOutputOptions(CreateConversionParameters(file, videoStream));
        }
        /// <summary>
        /// 1 maps to 23 and 2 to 12; any other value, including 3, 0 or an unset quality, maps to
        /// 5.
        /// </summary>
        private static int GetQuality(int selectedQuality)
        {
            if (selectedQuality == SELECTED_LOW_QUALITY) return LOW_QUALITY;
            else if (selectedQuality == SELECTED_NORMAL_QUALITY) return NORMAL_QUALITY;
            return HIGH_QUALITY;
        }
        /// <summary>
        /// Acts only when the rate is unset (0) or Auto (-1); if the source stream's rate is
        /// already what GetCorrectSampleRate returns, the option is left at 0 or -1, and the codec
        /// is set to libmp3lame only when a rate is replaced and no codec was chosen.
        /// </summary>
        private static void AdjustSampleRate(COutputOptions options, CAudioStreamInfo audioInfo)
        {
            if (options.AudioSampleRate == 0 || options.AudioSampleRate == -1)
            {
                int sampleRate = audioInfo.SampleRate;
                if (sampleRate != Helpers.GetCorrectSampleRate(sampleRate))
                {
                    sampleRate = Helpers.GetCorrectSampleRate(sampleRate);
                    options.AudioSampleRate = sampleRate;
                    if (String.IsNullOrEmpty(options.AudioCodec)) options.AudioCodec = "libmp3lame";

                }
            }
        }
        #endregion
    }
}
