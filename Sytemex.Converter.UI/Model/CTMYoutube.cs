/*
 * Converts a file into parts of at most 15 minutes, running the same file once per part, with the
 * part number kept in _partsConverted. Each part is first tried with stream copy; the first error
 * on a part is not passed on, and the next try drops copy and adds "sameq" to the extended
 * options. Part count, try number and last parameters are instance state, cleared when a different
 * file arrives or ResetState is called. Progress is measured across all parts against the whole
 * duration.
 */
using System;
using System.Globalization;
using CAVEditLib;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.Model
{
    internal class CTMYoutube : ConversionTaskManager
    {
        /// <summary>
        /// Compared directly with _file.Duration and with the progress durations, so all three use
        /// the same units.
        /// </summary>
        private static readonly long _youtubeVideoMaxDuration = Helpers.TimeSpanToLongDuration(new TimeSpan(0, 15, 0));
        private int _partsConverted;
        private OutputFileParameters _lastParams;
        private int _tryNumber = 1;

        #region overridden methods

        /// <summary>
        /// The first error on a part only raises _tryNumber to 2; a second error is passed to the
        /// base. OnCompleted sets _tryNumber back to 1 after each part.
        /// </summary>
        internal override void OnCompletedError(string error)
        {
            if (_tryNumber > 1)
                base.OnCompletedError(error);
            else
                _tryNumber++;
        }

        internal override void SetOutputOptions(ICAVConverter converter, OutputVideoOptions options)
        {
            base.SetOutputOptions(converter, options);

            if (_tryNumber > 1)
            {
                // Added on its own line after the options the base has set.
                converter.OutputOptions.ExtOptions += Environment.NewLine + "sameq";
            }
        }

        internal override void OnCompleted()
        {
            // A zero duration gives zero parts and goes straight to base completion. For a
            // 40-minute file there are 3 parts: after the first, _partsConverted is 1, which is
            // less than 3, so the flag is cleared and base completion waits for the third part.
            var countOutputFiles = GetCountOutputFilePart(_file.Duration);
            if (countOutputFiles != 0)
            {
                _partsConverted++;
                _tryNumber = 1;
                if (_partsConverted < countOutputFiles)
                {
                    _isConversionComplete = false;
                    return;
                }
            }
            base.OnCompleted();
        }

        protected override OutputFileParameters CreateConversionParameters(FileForConvert file, CVideoStreamInfo videoStream)
        {
            var conversionParameters = new OutputFileParameters();

            conversionParameters.DeviceName = DeviceManager.Instance.SelectedDeviceItem.Name;
            conversionParameters.OutputFolder = VideoRenderer.Instance.OutputDirectory;

            conversionParameters.VideoName = _file.NameVideo;
            conversionParameters.OutputFileType = _file.FileInfo.Extension;

            // A file of 15 minutes or less gets no suffix, start or length and is converted whole.
            if (GetCountOutputFilePart(_file.Duration) > 1)
            {
                // Suffixes count from 1, so the part at index 0 is written with "1".
                conversionParameters.OutputFileSuffix = (_partsConverted + 1).ToString(CultureInfo.InvariantCulture);
                // For a 40-minute file, the third part (index 2) starts at 30 minutes.
                conversionParameters.TimeStart = _partsConverted * _youtubeVideoMaxDuration;
                conversionParameters.TimeLength = GetPartLength();
            }

            conversionParameters.VideoBitrate = OutputFileParameters.VIDEO_BITRATE_AUTO;
            conversionParameters.AudioBitrate = OutputFileParameters.AUDIO_BITRATE_AUTO;

            conversionParameters.ShouldRescale = false;
            conversionParameters.IsCustom = true;

            // Only the first try copies the streams; a retry leaves the encoders at their default
            // values in OutputFileParameters.
            if (_tryNumber == 1)
            {
                conversionParameters.VideoEncoder = "copy";
                conversionParameters.AudioEncoder = "copy";
            }

            conversionParameters.AudioVolume = -1;

            _lastParams = conversionParameters;
            return _lastParams;
        }

        protected override void SetConvertedPercent(ICProgressInfo progressInfo)
        {
            // Second part of a 40-minute file, 5 minutes in: (15 + 5) / 40 × 100 = 50.
            double partsCompletedTime = _partsConverted * _youtubeVideoMaxDuration;
            double value = (partsCompletedTime + progressInfo.CurrentDuration) / _file.Duration * 100;

            // Values outside 0 to 400 are shown as 1.
            if (value > 400 || value < 0)
                value = 1;

            _file.PercentConverted = value;
        }

        /// <summary>
        /// A new file starts unfinished at its first part and first try; the same file comes again
        /// for each of its parts and retries.
        /// </summary>
        internal override void SetFileForConvert(FileForConvert file)
        {
            // Only a different object counts as a new file, so the counters survive while the same
            // file is handed in again.
            if (!ReferenceEquals(_file, file))
                Reset();
            base.SetFileForConvert(file);
        }

        /// <summary>
        /// Clears only this class's part and try state, without calling the base.
        /// </summary>
        internal override void ResetState()
        {
            Reset();
        }

        #endregion

        #region private methods

        private void Reset()
        {
            _partsConverted = 0;
            _lastParams = null;
            _tryNumber = 1;
            _isConversionComplete = false;
        }

        /// <summary>
        /// Rounds up: 40 minutes gives 2.67 and becomes 3, exactly 30 minutes gives 2, and 0 gives
        /// 0.
        /// </summary>
        private static int GetCountOutputFilePart(long duration)
        {
            var exactPartsCount = (double)duration / _youtubeVideoMaxDuration;
            var partsCount = (int)exactPartsCount;

            if (partsCount < exactPartsCount) partsCount++;

            return partsCount;
        }

        private long GetPartLength()
        {
            var partsCount = GetCountOutputFilePart(_file.Duration);

            if (partsCount == 1)
                return _file.Duration;

            // With at least two parts still to do, the current part gets the full 15 minutes. For
            // 40 minutes, parts 0 and 1 get 15 minutes each and part 2 gets 40 − 30 = 10.
            if (partsCount - _partsConverted >= 2)
                return _youtubeVideoMaxDuration;

            return _file.Duration - _partsConverted * (_youtubeVideoMaxDuration);
        }

        #endregion
    }
}
