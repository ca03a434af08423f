using System;
using System.IO;
using CAVEditLib;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// What a conversion task manager wants of one output file; OutputVideoOptions turns it into
    /// the converter's output options. Bitrates are in bits per second, times in microseconds.
    /// </summary>
    internal class OutputFileParameters
    {
        #region Constants
        /// <summary>
        /// Leaves the bitrate to the source's bitrate.
        /// </summary>
        internal const int AUDIO_BITRATE_AUTO = -1;
        internal const int VIDEO_BITRATE_AUTO = -1;
        #endregion

        #region Fields
        /// <summary>
        /// Output types that hold sound only.
        /// </summary>
        private static readonly string[] _audioOnlyTypes = { ".mp3", ".wav", ".wma", ".aac", ".ac3", ".flac" };
        #endregion

        internal OutputFileParameters()
        {
            TimeLength = -1;
        }

        #region Properties
        internal string VideoEncoder { get; set; }
        internal string AudioEncoder { get; set; }
        internal int AudioBitrate { get; set; }
        internal int VideoBitrate { get; set; }
        /// <summary>
        /// Null or -1 leaves the rate to the converter.
        /// </summary>
        internal int? FrameRate { get; set; }
        internal int AudioSampleRate { get; set; }
        internal int AudioChannels { get; set; }
        internal bool IsNoAudio { get; set; }
        /// <summary>
        /// The device item's extension, which may be a pseudo type such as ".ipod" or ".dvd" that
        /// selects the codec rules.
        /// </summary>
        internal string OutputFileType { get; set; }
        /// <summary>
        /// 256 is the source's volume.
        /// </summary>
        internal int AudioVolume { get; set; }
        internal string DeviceName { get; set; }
        /// <summary>
        /// Custom settings take the encoders as given instead of the output type's rules.
        /// </summary>
        internal bool IsCustom { get; set; }
        internal string OutputFolder { get; set; }
        internal string VideoName { get; set; }
        /// <summary>
        /// Added to the video name, e.g. the part number of a split file.
        /// </summary>
        internal string OutputFileSuffix { get; set; }
        /// <summary>
        /// When set, the whole file name (with extension) in the output folder.
        /// </summary>
        internal string SimpleFileName { get; set; }
        /// <summary>
        /// The output is written as .mp4 whatever the output type.
        /// </summary>
        internal bool IsUseMp4Extension { get; set; }
        internal FrameSize FrameSize { get; set; }
        internal FrameSize FrameSizeRecommended { get; set; }
        internal COptionTargetType TargetType { get; set; }
        internal int QualityScale { get; set; }
        internal bool ShouldRescale { get; set; }
        /// <summary>
        /// Start of the input part to convert.
        /// </summary>
        internal long TimeStart { get; set; }
        /// <summary>
        /// Length of the part to convert; -1 converts the whole file.
        /// </summary>
        internal long TimeLength { get; set; }

        /// <summary>
        /// The real extension of the output file.
        /// </summary>
        internal string OutputFileExtention
        {
            get
            {
                if (IsUseMp4Extension)
                    return ".mp4";

                string type = OutputFileType == null ? string.Empty : OutputFileType.ToLowerInvariant();
                switch (type)
                {
                    case ".ipod":
                    case ".ipodmpeg":
                    case ".psp":
                        return ".mp4";
                    case ".dvd":
                        return ".mpg";
                    case ".rm10":
                    case ".rm20":
                        return ".rm";
                }
                return type;
            }
        }

        internal bool IsAudioOnly
        {
            get { return Array.IndexOf(_audioOnlyTypes, OutputFileExtention) >= 0; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// OutputFolder\SimpleFileName when a simple name is set, else
        /// OutputFolder\VideoName + OutputFileSuffix + OutputFileExtention.
        /// </summary>
        internal string GetOutputVideoFileName()
        {
            string fileName = String.IsNullOrEmpty(SimpleFileName)
                                  ? VideoName + OutputFileSuffix + OutputFileExtention
                                  : SimpleFileName;
            return Path.Combine(OutputFolder ?? string.Empty, fileName);
        }

        /// <summary>
        /// The set bitrate, or the source's when it is unset (0) or auto.
        /// </summary>
        internal int GetVideoBitrate(int sourceBitrate)
        {
            return VideoBitrate <= 0 ? sourceBitrate : VideoBitrate;
        }

        internal int GetAudioBitrate(int sourceBitrate)
        {
            return AudioBitrate <= 0 ? sourceBitrate : AudioBitrate;
        }
        #endregion
    }
}
