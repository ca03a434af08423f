// Tests of the per-format conversion rules: OutputVideoOptions fills the converter's options from
// OutputFileParameters, as VideoRenderer and the task managers join them, on a clip that ffmpeg
// makes and the CAVEditLib stand-in probes.
using System;
using System.Diagnostics;
using System.IO;
using CAVEditLib;
using Sytemex.Converter.UI;
using Sytemex.Converter.UI.Model;
using Xunit;

namespace SytemexConverter.Tests
{
    /// <summary>
    /// IClassFixture builds one Clip for the whole class, while the constructor runs again for each
    /// test and probes that same file.
    /// </summary>
    public class OutputVideoOptionsTests : IClassFixture<OutputVideoOptionsTests.Clip>
    {
        private const string FOLDER = "out";

        private readonly CAVConverterClass _converter = new CAVConverterClass();
        private readonly OutputVideoOptions _optionsSetter = new OutputVideoOptions();

        public OutputVideoOptionsTests(Clip clip)
        {
            // The probe must load the clip before the input options are initialised from it; if it
            // fails, the assertion shows the probe's LastErrMsg.
            Assert.True(_converter.AVPrope.LoadFile(clip.FileName, ""), _converter.AVPrope.LastErrMsg);
            _optionsSetter.SetConverter(_converter);
            _optionsSetter.InitInputOptions();
        }

        [Theory]
        [InlineData(".mpg", "libxvid", null, null, null, null)]
        [InlineData(".ogg", "libtheora", null, "libvorbis", null, null)]
        [InlineData(".psp", "mpeg4", null, "libfaac", "psp", null)]
        [InlineData(".ipod", "libx264", "libx264-default", "libfaac", null, null)]
        [InlineData(".ipodmpeg", "libxvid", null, "libfaac", null, null)]
        [InlineData(".rm10", "rv10", null, null, null, null)]
        [InlineData(".rm20", "rv20", null, null, null, null)]
        [InlineData(".mp4", "libxvid", null, null, null, null)]
        [InlineData(".wmv", "wmv2", null, "wmav2", null, null)]
        [InlineData(".mkv", "libx264", "libx264-default", null, null, null)]
        [InlineData(".3gp", null, null, null, null, "128x96")]
        [InlineData(".avi", "libxvid", null, null, null, null)]
        [InlineData(".mov", null, null, null, null, null)]
        public void CodecsFollowTheOutputType(string type, string videoCodec, string preset, string audioCodec, string format, string frameSize)
        {
            // Null means the setter leaves that option unset for the type. For example, .3gp only
            // sets the frame size to 128x96, and .mov sets none of these.
            COutputOptions options = SetOutputOptions(Parameters(type));

            Assert.Equal(videoCodec, options.VideoCodec);
            Assert.Equal(preset, options.VideoPreset);
            Assert.Equal(audioCodec, options.AudioCodec);
            Assert.Equal(format, options.FileFormat);
            Assert.Equal(frameSize, options.FrameSize);
            // None of these types disables video.
            Assert.False(options.DisableVideo);
        }

        [Fact]
        public void AudioSettingsReplaceTheRatesOfTheOutputTypeRule()
        {
            // .3gp is used here because its rule sets its own audio values; the explicit channels,
            // sample rate and bitrate must take their place.
            OutputFileParameters parameters = Parameters(".3gp");
            parameters.AudioChannels = 2;
            parameters.AudioSampleRate = 44100;
            parameters.AudioBitrate = 96000;

            COutputOptions options = SetOutputOptions(parameters);

            Assert.Equal(2, options.AudioChannels);
            Assert.Equal(44100, options.AudioSampleRate);
            Assert.Equal(96000, options.AudioBitrate);
        }

        [Theory]
        [InlineData(48000, 22050)]
        [InlineData(11025, 11025)]
        public void FlashOutputKeepsOnlyTheRatesItTakes(int sampleRate, int expected)
        {
            OutputFileParameters parameters = Parameters(".swf");
            parameters.AudioSampleRate = sampleRate;

            // Flash output keeps 11025 but replaces 48000 with 22050.
            Assert.Equal(expected, SetOutputOptions(parameters).AudioSampleRate);
        }

        [Theory]
        [InlineData(true, "libx264", "aac", "libx264", "libx264-default", "libfaac")]
        [InlineData(true, "mpeg4", "Ac3", "mpeg4", null, "ac3")]
        [InlineData(true, "mpeg4", "FLAC", "mpeg4", null, "flac")]
        [InlineData(true, "mpeg4", "mp3", "mpeg4", null, "libmp3lame")]
        [InlineData(true, "mpeg4", "copy", "mpeg4", null, "copy")]
        [InlineData(true, "mpeg4", "vorbis", "mpeg4", null, null)]
        [InlineData(false, "mpeg4", "aac", "wmv2", null, "wmav2")]
        public void CustomEncodersReplaceTheOutputTypeRule(bool isCustom, string videoEncoder, string audioEncoder, string videoCodec, string preset, string audioCodec)
        {
            // .wmv without the custom flag gives wmv2 and wmav2, as the last row shows. With the
            // flag, the named encoders are mapped instead: "aac" becomes libfaac, "Ac3" becomes
            // ac3, "mp3" becomes libmp3lame, "copy" is kept, and "vorbis" gives no audio codec.
            OutputFileParameters parameters = Parameters(".wmv");
            parameters.IsCustom = isCustom;
            parameters.VideoEncoder = videoEncoder;
            parameters.AudioEncoder = audioEncoder;

            COutputOptions options = SetOutputOptions(parameters);

            Assert.Equal(videoCodec, options.VideoCodec);
            Assert.Equal(preset, options.VideoPreset);
            Assert.Equal(audioCodec, options.AudioCodec);
        }

        [Theory]
        [InlineData("hd720", 0, 0, 1280, 720, "hd720", "16:9", 0, 0, 0, 0)]
        [InlineData(null, 701, 405, 720, 576, "701x405", null, 85, 86, 9, 10)]
        public void FrameIsCentredInTheRecommendedSize(string code, int width, int height, int recommendedWidth, int recommendedHeight,
                                                       string frameSize, string aspect, int top, int bottom, int left, int right)
        {
            OutputFileParameters parameters = Parameters(".mp4");
            parameters.ShouldRescale = true;
            // The frame comes either from a named code looked up through FrameSizes or from an
            // explicit width and height.
            parameters.FrameSize = code == null ? new FrameSize(width, height) : FrameSizes.GetFrameSize(code);
            parameters.FrameSizeRecommended = new FrameSize(recommendedWidth, recommendedHeight);

            COutputOptions options = SetOutputOptions(parameters);

            Assert.Equal(frameSize, options.FrameSize);
            Assert.Equal(aspect, options.FrameAspectRatio);
            // With 701x405 inside 720x576, the width gap of 19 splits into 9 left and 10 right,
            // and the height gap of 171 splits into 85 top and 86 bottom, so the odd pixel goes to
            // the bottom and right. hd720 already fills 1280x720, so it keeps its code, gets 16:9
            // and no padding.
            Assert.Equal(new[] { top, bottom, left, right }, new[] { options.PadTop, options.PadBottom, options.PadLeft, options.PadRight });
        }

        [Theory]
        [InlineData(1000000, 0, 1000000, 1000000)]
        [InlineData(-1, 0, 0, 0)]
        public void PartStartsTheInputAndLimitsTheOutput(long length, long outputStart, long outputLength, long inputStart)
        {
            // With a positive length, the start of 1000000 moves to the input, and the output
            // starts at 0 with the length kept. With a length of -1, the start and length are all
            // zero.
            OutputFileParameters parameters = Parameters(".avi");
            parameters.TimeStart = 1000000;
            parameters.TimeLength = length;

            COutputOptions options = SetOutputOptions(parameters);

            Assert.Equal(outputStart, options.TimeStart);
            Assert.Equal(outputLength, options.TimeLength);
            Assert.Equal(inputStart, _converter.InputOptions.TimeStart);
        }

        [Fact]
        public void AudioOnlyOutputDisablesVideoAndSkipsItsSettings()
        {
            OutputFileParameters parameters = Parameters(".mp3");
            parameters.ShouldRescale = true;
            // Rescaling and a frame size are set only so the test can show that audio-only output
            // ignores them.
            parameters.FrameSize = parameters.FrameSizeRecommended = new FrameSize(320, 240);

            COutputOptions options = SetOutputOptions(parameters);

            Assert.True(options.DisableVideo);
            Assert.Null(options.FrameSize);
            Assert.Equal(0, options.VideoBitrate);
            // The audio bitrate comes from the clip's first audio stream.
            Assert.Equal(_converter.AVPrope.FirstAudioStreamInfo.BitRate, options.AudioBitrate);
        }

        [Fact]
        public void QualityScaleIsPassedAsTheExtraOption()
        {
            OutputFileParameters parameters = Parameters(".avi");
            parameters.QualityScale = 23;

            // The quality scale reaches the converter only as the extra option text "qscale=23".
            Assert.Equal("qscale=23", SetOutputOptions(parameters).ExtOptions);
        }

        [Theory]
        [InlineData(-1, -1, true)]
        [InlineData(800000, 96000, false)]
        public void BitratesAreLeftToTheSourceWhenAuto(int videoBitrate, int audioBitrate, bool fromSource)
        {
            OutputFileParameters parameters = Parameters(".avi");
            parameters.VideoBitrate = videoBitrate;
            parameters.AudioBitrate = audioBitrate;
            int sourceVideo = _converter.AVPrope.FirstVideoStreamInfo.BitRate;
            int sourceAudio = _converter.AVPrope.FirstAudioStreamInfo.BitRate;
            // The clip must report non-zero bitrates, so that values taken from the source can be
            // told apart from unset ones.
            Assert.True(sourceVideo > 0 && sourceAudio > 0);

            COutputOptions options = SetOutputOptions(parameters);

            // A value of -1 means auto, and then the source stream's bitrate is used; explicit
            // values pass through unchanged.
            Assert.Equal(fromSource ? sourceVideo : videoBitrate, options.VideoBitrate);
            Assert.Equal(fromSource ? sourceAudio : audioBitrate, options.AudioBitrate);
        }

        [Theory]
        [InlineData(null, "clip_part2.mp4")]
        [InlineData("joined.avi", "joined.avi")]
        public void OutputFileNameHasTheFolderNameSuffixAndRealExtension(string simpleName, string fileName)
        {
            // .ipod writes .mp4. Without a simple name, the file name is VideoName plus the suffix
            // plus the real extension. A simple name is used as it stands, extension included.
            OutputFileParameters parameters = Parameters(".ipod");
            parameters.OutputFileSuffix = "_part2";
            parameters.SimpleFileName = simpleName;

            Assert.Equal(Path.Combine(FOLDER, fileName), SetOutputOptions(parameters).FileName);
        }

        [Theory]
        [InlineData(".psp", false, ".mp4")]
        [InlineData(".dvd", false, ".mpg")]
        [InlineData(".rm10", false, ".rm")]
        [InlineData(".MKV", false, ".mkv")]
        [InlineData(".avi", true, ".mp4")]
        public void OutputExtensionIsTheRealTypeOfThePseudoType(string type, bool useMp4Extension, string extension)
        {
            // Pseudo types map to real extensions: .psp gives .mp4, .dvd gives .mpg and .rm10
            // gives .rm. .MKV is lowercased, and IsUseMp4Extension turns .avi into .mp4.
            OutputFileParameters parameters = Parameters(type);
            parameters.IsUseMp4Extension = useMp4Extension;

            COutputOptions options = SetOutputOptions(parameters);

            Assert.Equal(extension, options.FileExt);
            Assert.EndsWith("clip" + extension, options.FileName);
        }

        /// <summary>
        /// Parameters as ConversionTaskManager builds them for a device item, before its own rules.
        /// </summary>
        private static OutputFileParameters Parameters(string type)
        {
            return new OutputFileParameters
            {
                OutputFileType = type,
                OutputFolder = FOLDER,
                VideoName = "clip",
                AudioVolume = 256,
                AudioSampleRate = -1,
                TargetType = COptionTargetType.tg_OTHERS,
                QualityScale = 12,
            };
        }

        private COutputOptions SetOutputOptions(OutputFileParameters parameters)
        {
            // The setter writes into the converter's own OutputOptions, which is read back for the
            // assertions.
            _optionsSetter.SetOutputOptions(parameters);
            return _converter.OutputOptions;
        }

        /// <summary>
        /// A one-second MP4 with video and sound, made once for the class.
        /// </summary>
        public class Clip : IDisposable
        {
            public readonly string FileName = Path.Combine(Path.GetTempPath(), "options-" + Guid.NewGuid().ToString("N") + ".mp4");

            public Clip()
            {
                // ffmpeg must be on the path. The lavfi inputs make a 320x240 test pattern at 25
                // frames per second and a sine tone, both one second long; -y overwrites the file
                // and the quotes keep a path with spaces intact.
                var info = new ProcessStartInfo("ffmpeg", "-v error -f lavfi -i testsrc=duration=1:size=320x240:rate=25 -f lavfi -i sine=duration=1 -y \"" + FileName + "\"") { UseShellExecute = false };
                using (Process process = Process.Start(info))
                {
                    process.WaitForExit();
                    // A failed encode stops the fixture here, rather than surfacing later as a
                    // failed probe.
                    Assert.Equal(0, process.ExitCode);
                }
            }

            public void Dispose()
            {
                // The clip is deleted once every test in the class has run.
                File.Delete(FileName);
            }
        }
    }
}
