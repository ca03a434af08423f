// Tests of the conversion core: CAVWrapper driven as the UI's VideoRenderer drives it, on a clip
// that ffmpeg makes, with the CAVEditLib stand-in doing the work through ffmpeg.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CAVEditLib;
using Sytemex.VideoConverter.ConversionCore;
using Xunit;

// CAVWrapper is static, with static events: no two tests may use it at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SytemexConverter.Tests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so the constructor and Dispose bracket each
    /// test. The constructor wires the static CAVWrapper to this instance's logger, folder and
    /// event lists. Dispose stops and frees the wrapper and removes the handlers, so a later test
    /// receives none of this test's events.
    /// </summary>
    public class CAVWrapperTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each test keeps the clip, the output and the logs apart, and Dispose
        /// deletes it with all its contents.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cavwrapper-" + Guid.NewGuid().ToString("N"));
        private readonly TestLogger _logger = new TestLogger();
        private readonly List<ICProgressInfo> _progress = new List<ICProgressInfo>();
        private readonly List<ICTerminateInfo> _terminates = new List<ICTerminateInfo>();

        public CAVWrapperTests()
        {
            Directory.CreateDirectory(_folder);
            CAVWrapper.SetLogger(_logger);
            CAVWrapper.LogFolder = _folder + Path.DirectorySeparatorChar;
            CAVWrapper.Initialize();
            CAVWrapper.OnProgressInfo += OnProgress;
            CAVWrapper.OnTerminateInfo += OnTerminate;
        }

        public void Dispose()
        {
            // Stopping before FreeResources leaves no running task for the next test, even when
            // this test's wait timed out.
            CAVWrapper.StopConvert();
            CAVWrapper.FreeResources();
            CAVWrapper.OnProgressInfo -= OnProgress;
            CAVWrapper.OnTerminateInfo -= OnTerminate;
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The converter is marked licensed, and a 2 s clip is converted. The test expects one
        /// successful termination, progress that grows and ends at the total, an output of 1.9 to
        /// 2.2 s, and no logged errors.
        /// </summary>
        [Fact]
        public void LicensedConversionReportsGrowingProgressThenSuccess()
        {
            ((CAVConverterClass)CAVWrapper.Converter).MarkLicensed();
            string output = Convert(MakeClip());

            Assert.Single(_terminates);
            Assert.False(_terminates[0].Exception, _terminates[0].ExceptionMsg);
            long[] current = _progress.Select(x => x.CurrentDuration).ToArray();
            Assert.True(current.Distinct().Count() > 1, "progress did not grow");
            // Sorting must leave the sequence unchanged, so progress never goes backwards,
            // although repeated values are allowed.
            Assert.Equal(current.OrderBy(x => x), current);
            Assert.Equal(_progress.Last().TotalDuration, current.Last());
            // With csv=p=0, ffprobe prints only the duration in seconds. It is parsed with the
            // invariant culture so that the decimal point reads the same on every machine.
            double seconds = double.Parse(Run("ffprobe", "-v error -show_entries format=duration -of csv=p=0 \"" + output + "\""), CultureInfo.InvariantCulture);
            Assert.InRange(seconds, 1.9, 2.2);
            Assert.Empty(_logger.Errors);
        }

        /// <summary>
        /// Without MarkLicensed, the task must end in one termination flagged as an exception, its
        /// message must contain "licen" in any case, and no output file may exist.
        /// </summary>
        [Fact]
        public void PlaceholderLicenceRefusesTheTask()
        {
            string output = Convert(MakeClip());

            Assert.Single(_terminates);
            Assert.True(_terminates[0].Exception);
            Assert.Contains("licen", _terminates[0].ExceptionMsg, StringComparison.OrdinalIgnoreCase);
            Assert.False(File.Exists(output));
        }

        /// <summary>
        /// Sets the options as the .mkv rule does, adds the task, starts and pumps the message loop
        /// until the task ends; the output file's name is returned.
        /// </summary>
        private string Convert(string input)
        {
            ICAVConverter converter = CAVWrapper.Converter;
            converter.InputOptions.Init();
            converter.InputOptions.FileName = input;
            COutputOptions options = converter.OutputOptions;
            options.Init();
            options.FileName = Path.Combine(_folder, "result.mkv");
            options.VideoCodec = "libx264";
            options.VideoPreset = "libx264-default";
            options.AudioCodec = "libfaac";
            options.FrameSize = "hd1080";
            options.ExtOptions = "qscale=5";
            // AddTask must return 0. Any other result fails the test before StartConvert runs.
            Assert.Equal(0, converter.AddTask(converter.InputOptions.FileName, options.FileName));

            CAVWrapper.StartConvert();
            var watch = Stopwatch.StartNew();
            // DoEvents pumps the WinForms message loop so that events raised on it can run. The 60
            // s limit ends the wait if the conversion hangs, and the caller's assertions then
            // fail.
            while (_terminates.Count == 0 && watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Later ticks would report the ended task again, so wait a few more.
            for (int i = 0; i < 30; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return options.FileName;
        }

        private void OnProgress(ICProgressInfo info)
        {
            _progress.Add(info);
        }

        private void OnTerminate(ICTerminateInfo info)
        {
            _terminates.Add(info);
            // As VideoRenderer does when the last file ends.
            CAVWrapper.StopTimer();
        }

        private string MakeClip()
        {
            string clip = Path.Combine(_folder, "clip.avi");
            // Uses lavfi inputs to make a 2 s, 320x240, 25 fps test pattern with a sine tone. The
            // -y flag overwrites any clip already at the path.
            Run("ffmpeg", "-v error -f lavfi -i testsrc=duration=2:size=320x240:rate=25 -f lavfi -i sine=duration=2 -y \"" + clip + "\"");
            return clip;
        }

        private static string Run(string program, string arguments)
        {
            // Only standard output is redirected, and it is read to the end before WaitForExit. A
            // non-zero exit code fails the test.
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output.Trim();
            }
        }

        /// <summary>
        /// Records only errors, so a test can assert that none were logged. Info and warning calls
        /// are discarded.
        /// </summary>
        private class TestLogger : ILogger
        {
            public readonly List<string> Errors = new List<string>();

            public void WriteInfo(string text) { }
            public void WriteInfo(string text, params object[] parameters) { }
            public void WriteInfo(string procedureName, string text) { }
            public void WriteInfo(string procedureName, string text, params object[] parameters) { }
            public void WriteWarning(string procedureName, string text) { }
            public void WriteError(string procedureName, string text) { Errors.Add(procedureName + ": " + text); }
            public void WriteError(string procedureName, string text, Exception exception) { Errors.Add(procedureName + ": " + text + " " + exception); }
        }
    }
}
