/*
 * Fills the converter's shared input and output option objects for the file currently loaded in
 * its probe. InitInputOptions resets the input options and points them at the probed file.
 * SetOutputOptions resets the output options, then layers metadata, video, audio, languages, trim
 * window, name and fixed flags onto them from OutputFileParameters. Codecs and limits that depend
 * on the output extension come from one rule method, used by both the video and the audio steps.
 * SetConverter has to run first, because the other members read the converter without a null
 * check.
 */
using System;
using System.Globalization;
using Sytemex.Converter.UI.Utils;
using Sytemex.Converter.UI.Model;
using CAVEditLib;


namespace Sytemex.Converter.UI
{
    public class OutputVideoOptions
    {
        #region Constants
        const int AV_TIME_BASE = 1000000;
        
        const string AUDIO_FILTER = "aac ac3 mp2 mp3 wav wma";
        const string SAME_AS_INPUT = "<same as input>";
        const string VIEW_ACTUAL = "Click to view current picture in actual size";

        const int MAX_VCD_VIDEO_BITRATE = 1150000;
        const int MAX_SVCD_VIDEO_BITRATE = 1500000;
        const int MAX_MPEG2_VIDEO_BITRATE = 8000000;
        const int MAX_MP4_VIDEO_BITRATE = 600000;
        const int MAX_AVI_VIDEO_BITRATE = 8000000;

        const int SCALE_INDEX = 4;
        const int ROTATE_INDEX = 5;
        const int PTS_INDEX = 6;

        const string DEFAULT_SCALE = "320:240";
        const string DEFAULT_ROTATE = "45";
        const string DEFAULT_PTS = "0.5*PTS";

        /// <summary>
        /// AV_NOPTS_VALUE equals long.MinValue, and AV_NOPTS_VALUE2 is the same magnitude, 2^63, as
        /// an unsigned value.
        /// </summary>
        const long AV_NOPTS_VALUE = -9223372036854775808;
        const ulong AV_NOPTS_VALUE2 = 9223372036854775808;
        #endregion

        /// <summary>
        /// Stays null until SetConverter receives a non-null converter; every other method
        /// dereferences it.
        /// </summary>
        CAVEditLib.ICAVConverter _converter = null;
      
        public OutputVideoOptions()
        {
          }
        public void SetConverter(CAVEditLib.ICAVConverter converter)
        {
            // A null argument keeps whatever converter was set before.
            if (converter == null)
                return;
            _converter = converter;
        }
        
        /// <summary>
        /// Resets the converter's input options and points them at the probed file, with any format
        /// the probe was forced to use. It runs before output options are built, because
        /// SetTimeFrame writes a start time into these same input options.
        /// </summary>
        public CAVEditLib.ICInputOptions InitInputOptions()
        {
            CAVEditLib.ICInputOptions inputOptions = _converter.InputOptions;

            inputOptions.Init();
            inputOptions.FileName = _converter.AVPrope.FileName;
            inputOptions.FileFormat = _converter.AVPrope.ForceFormat;

            return inputOptions;
        }

        /// <summary>
        /// Init clears the previous file's values first. Audio settings run after the video and
        /// format settings, so they replace the sample rate, channels and bitrate written by a
        /// format rule, but for .flv and .swf the rule then keeps only a rate those take. A format
        /// rule's audio codec stays unless a recognised custom encoder is chosen.
        /// </summary>
        internal void SetOutputOptions(OutputFileParameters outputFileParameters)
        {
            var outputOptions = _converter.OutputOptions;
            CAVEditLib.CFileStreamInfo inputFileInfo = _converter.AVPrope.FileStreamInfo;

            outputOptions.Init();
            FillOutputInfo(outputOptions, inputFileInfo);
            SetVideoParameters(outputOptions, outputFileParameters);
            SetAudioParameters(outputOptions, outputFileParameters);
            SetLanguages(outputOptions);
            // The trim window touches both sides: the start goes on the input options and the
            // length on the output options.
            SetTimeFrame(outputOptions, _converter.InputOptions, outputFileParameters);
            outputOptions.FileExt = outputFileParameters.OutputFileExtention;
            outputOptions.FileName = outputFileParameters.GetOutputVideoFileName();
            outputOptions.CopyTimestamp = false;
            // Subtitles are turned off and timestamps are not copied, whatever the parameters say.
            outputOptions.DisableSubtitle = true;
            // Audio-only output disables video here, and SetVideoParameters has already skipped
            // every video setting in that case.
            if (outputFileParameters.IsAudioOnly)
                outputOptions.DisableVideo = true;
            
            // ExtOptions is replaced rather than appended to; for example, QualityScale 4 gives
            // "qscale=4".
            outputOptions.ExtOptions = "qscale=" + outputFileParameters.QualityScale;
        }

        

        private void SetLanguages(ICOutputOptions outputOptions)
        {
            // Only the languages of the first audio and first subtitle stream are copied; with no
            // such stream, the value left by Init stays.
            if (_converter.AVPrope.AudioStreamCount > 0)
                outputOptions.AudioLanguage = _converter.AVPrope.get_AudioStreamInfos(0).Language;
            if (_converter.AVPrope.SubtitleStreamCount > 0)
                outputOptions.SubtitleLanguage = _converter.AVPrope.get_SubtitleStreamInfos(0).Language;
        }

        private static void SetTimeFrame(ICOutputOptions outputOptions, ICInputOptions inputOptions, OutputFileParameters parameters)
        {
            // A TimeLength of -1 means the whole file and leaves both start times as Init set
            // them. Otherwise, for TimeStart 10 and TimeLength 5, reading starts at 10 and the
            // output runs from 0 for 5, in the converter's time units.
            if (parameters.TimeLength != -1)
            {
                outputOptions.TimeStart = 0;
                outputOptions.TimeLength = parameters.TimeLength;
                inputOptions.TimeStart = parameters.TimeStart;
            }
          }
   
        private void SetVideoParameters(ICOutputOptions options, OutputFileParameters parameters)
        {
            // Audio-only output skips codecs, frame rate, bitrate and scaling alike, including the
            // video codec the extension rule would set.
            if (parameters.IsAudioOnly)
                return;

            SetCodecs(options, parameters);

            // Null and -1 both give a null frame rate. The invariant culture keeps a value such as
            // 29.97 from being written as "29,97" on comma-decimal systems.
            options.FrameRate = 
                parameters.FrameRate != null 
                    && parameters.FrameRate != -1 ? parameters.FrameRate.Value.ToString(CultureInfo.InvariantCulture) : null;
            // Cleared here and set again only when Rescale finds an aspect ratio on the chosen
            // frame size.
            options.FrameAspectRatio = null;
            // The parameters compute the bitrate from the source's first video stream bitrate.
            options.VideoBitrate = parameters.GetVideoBitrate(_converter.AVPrope.FirstVideoStreamInfo.BitRate);
            options.TargetType = parameters.TargetType;
   
            // Rescaling runs after the extension rule, so a chosen frame size replaces, for
            // example, the 128x96 set for .3gp.
            if (parameters.ShouldRescale)
                Rescale(parameters.FrameSize, parameters.FrameSizeRecommended, options);
        }

        private void SetAudioParameters(ICOutputOptions options, OutputFileParameters parameters)
        {
            // This runs for audio-only output too; IsNoAudio turns the audio track off, but the
            // other audio values are still written.
            options.DisableAudio = parameters.IsNoAudio;
            options.AudioBitrate = parameters.GetAudioBitrate(_converter.AVPrope.FirstAudioStreamInfo.BitRate);
            options.AudioChannels = parameters.AudioChannels;
            options.AudioSampleRate = parameters.AudioSampleRate;
            // The flash types take only some rates, so their rule checks the chosen rate again.
            if (parameters.OutputFileType == ".flv" || parameters.OutputFileType == ".swf")
                SetSpecialOutputOptionDependOnOutputFormat(options, parameters.OutputFileType);
            options.AudioVolume = parameters.AudioVolume;

            // Only this step maps a custom audio encoder, because SetCodecSettingsCustom sets the
            // video codec alone.
            SetAudioCodec(options, parameters);
        }

   

        private static void Rescale(FrameSize frameSize, FrameSize frameSizeRecommended, ICOutputOptions outputOptions)
        {   
            // A null frame size leaves the size untouched. A size code takes precedence over the
            // numbers; otherwise 640 and 360 give "640x360". frameSizeRecommended must be non-null
            // here because its width is read.
            if (frameSize != null)
            {
                outputOptions.FrameSize = string.IsNullOrEmpty(frameSize.Code) ? frameSize.Width +"x" + frameSize.Height : frameSize.Code;

                if (frameSize.FrameAspectRatio != null)
                    outputOptions.FrameAspectRatio = frameSize.FrameAspectRatio.AspectRatioString;
                if (frameSizeRecommended.Width != frameSize.Width || frameSizeRecommended.Height != frameSize.Height)
                    SetPaddings(outputOptions, frameSize, frameSizeRecommended);
            }
        }

        private static void SetPaddings(ICOutputOptions outputOptions, FrameSize current, FrameSize recommended)
        {
            // Centres the frame inside the recommended size, with an odd remainder going to the
            // bottom and right. Example: recommended 640x480 and current 640x361 give top 59,
            // bottom 60, and left and right 0.
            int left = (recommended.Width - current.Width) / 2;
            int top = (recommended.Height - current.Height) / 2;
            outputOptions.PadTop = top;
            outputOptions.PadLeft = left;
            outputOptions.PadBottom = recommended.Height - current.Height - top;
            outputOptions.PadRight = recommended.Width - current.Width - left;
        }
        
        private static void SetAudioCodec(CAVEditLib.ICOutputOptions outputOptions, Sytemex.Converter.UI.Model.OutputFileParameters outputFileParameters)
        {
            // Non-custom output never reaches the switch. Matching ignores case, so "mp3" and
            // "MP3" both give libmp3lame; a name with no case here, such as "vorbis", leaves the
            // codec as earlier steps set it.
            if (outputFileParameters.IsCustom && (!string.IsNullOrEmpty(outputFileParameters.AudioEncoder)))
            {
                switch (outputFileParameters.AudioEncoder.ToUpperInvariant())
                {
                    case "AAC":
                        outputOptions.AudioCodec = "libfaac";
                        break;
                    case "AC3":
                        outputOptions.AudioCodec = "ac3";
                        break;
                    case "FLAC":
                        outputOptions.AudioCodec = "flac";
                        break;
                    case "MP3":
                        outputOptions.AudioCodec = "libmp3lame";
                        break;
                    case "COPY":
                        outputOptions.AudioCodec = "copy";
                        break;
                }
            }
        
     }

        private static void SetCodecs(ICOutputOptions outputOptions, OutputFileParameters outputFileParameters)
        {
            // Custom output takes the chosen video encoder; otherwise the extension rule picks
            // codecs and limits.
            if(outputFileParameters.IsCustom)
                SetCodecSettingsCustom(outputOptions, outputFileParameters);
            else
                SetSpecialOutputOptionDependOnOutputFormat(outputOptions, outputFileParameters.OutputFileType);
        }

        private static void SetCodecSettingsCustom(ICOutputOptions outputOptions, OutputFileParameters outputFileParameters)
        {
            outputOptions.VideoCodec = outputFileParameters.VideoEncoder;

            // Only the exact string libx264 gets the default preset.
            if (outputOptions.VideoCodec == "libx264")
                outputOptions.VideoPreset = "libx264-default";
        }

        private static void FillOutputInfo(ICOutputOptions outputOptions, CFileStreamInfo inputFileInfo)
        {
            // Metadata is copied only when input stream info exists, and the timestamp is then set
            // to the local time of this call.
            if (inputFileInfo != null)
            {
                outputOptions.Info.Title = inputFileInfo.Title;
                outputOptions.Info.Author = inputFileInfo.Author;
                outputOptions.Info.Copyright = inputFileInfo.Copyright;
                outputOptions.Info.Comment = inputFileInfo.Comment;
                outputOptions.Info.Album = inputFileInfo.Album;
                outputOptions.Info.Year = inputFileInfo.Year;
                outputOptions.Info.Track = inputFileInfo.Track;
                outputOptions.Info.TimeStamp = DateTime.Now;
            }
        }

        /// <summary>
        /// Matches the extension exactly, including the leading dot and the case, so an unlisted
        /// value such as ".MP4" changes nothing. For .flv and .swf it also runs after the audio
        /// values are written, so the sample-rate check sees the final rate.
        /// </summary>
        private static void SetSpecialOutputOptionDependOnOutputFormat(ICOutputOptions outputOptions, string fileExt)
        {
            if (fileExt == ".mpg")
            {
                outputOptions.VideoCodec = "libxvid";
            }
            else if (fileExt == ".flv" || fileExt == ".swf")
            {
                // Rates other than 11025, 22050 and 44100 fall back to 22050; for example, 48000
                // becomes 22050.
                if (outputOptions.AudioSampleRate != 11025
                    && outputOptions.AudioSampleRate != 22050
                    && outputOptions.AudioSampleRate != 44100)
                    outputOptions.AudioSampleRate = 22050;
            }
            else if (fileExt == ".ogg")
            {
                outputOptions.AudioCodec = "libvorbis";
                outputOptions.VideoCodec = "libtheora";
            }
            else if (fileExt == ".psp")
            {
                // The frame rate is written as a fraction string; 15000/1001 is about 14.985
                // frames per second.
                outputOptions.FileFormat = "psp";
                outputOptions.VideoCodec = "mpeg4";
                outputOptions.AudioCodec = "libfaac";
                outputOptions.AudioSampleRate = 24000;
                outputOptions.FrameRate = "15000/1001";
            }
            else if (fileExt == ".ipod")
            {
                outputOptions.VideoCodec = "libx264";
                outputOptions.VideoPreset = "libx264-default";
                outputOptions.AudioCodec = "libfaac";
            }
            else if (fileExt == ".ipodmpeg")
            {
                outputOptions.VideoCodec = "libxvid";
                outputOptions.AudioCodec = "libfaac";     
            }
            else if (fileExt == ".rm10")
            {
                outputOptions.VideoCodec = "rv10";
            }
            else if (fileExt == ".rm20")
            {
                outputOptions.VideoCodec = "rv20";
            }
            else if (fileExt == ".mp4")
            {
                outputOptions.VideoCodec = "libxvid";
            }
            else if (fileExt == ".wmv")
            {
                outputOptions.VideoCodec = "wmv2";
                outputOptions.AudioCodec = "wmav2";
            }
            else if (fileExt == ".mkv")
            {
                outputOptions.VideoCodec = "libx264";
                outputOptions.VideoPreset = "libx264-default";
            }
            else if (fileExt == ".wma")
            {
                // Video is disabled for .wma here, whether or not IsAudioOnly is set.
                outputOptions.DisableVideo = true;
                outputOptions.AudioCodec = "wmav2";
            }
            else if (fileExt == ".3gp")
            {
                // The 128x96 frame size set here lasts only when no rescale is requested.
                outputOptions.AudioChannels = 1;
                outputOptions.AudioSampleRate = 8000;
                outputOptions.AudioBitrate = 7400;
                outputOptions.FrameSize = "128x96";
            }
            else if (fileExt == ".avi")
            {
                outputOptions.VideoCodec = "libxvid";
            }
        }
    }
}
