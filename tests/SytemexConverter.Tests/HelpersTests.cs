// Tests of the plain rules in Helpers: sample rates, duration text and the files kept from a drop.
using System;
using System.IO;
using System.Linq;
using Sytemex.Converter.UI.Utils;
using Xunit;

namespace SytemexConverter.Tests
{
    public class HelpersTests
    {
        /// <summary>
        /// 44078 is not supported and maps to 44056. An input of 1000000 gives 0, which means no
        /// usable rate.
        /// </summary>
        [Theory]
        [InlineData(44100, 44100)]
        [InlineData(44078, 44056)]
        [InlineData(1000000, 0)]
        public void SampleRateIsSupportedOrTheNearestOrNone(int input, int expected)
        {
            Assert.Equal(expected, Helpers.GetCorrectSampleRate(input));
        }

        [Fact]
        public void DurationTextCountsHoursPastADay()
        {
            // 90125 s is 25 h 2 min 5 s, so hours are not wrapped at 24. The argument is in
            // microseconds.
            Assert.Equal("25:02:05", Helpers.DurationToStr(90125L * 1000000));
        }

        [Fact]
        public void DropKeepsVideoFilesAndTheTopLevelVideoFilesOfFolders()
        {
            string root = Path.Combine(Path.GetTempPath(), "drop-" + Guid.NewGuid().ToString("N"));
            string folder = Path.Combine(root, "folder");
            Directory.CreateDirectory(Path.Combine(folder, "inner"));
            try
            {
                string[] files = { Path.Combine(root, "a.avi"), Path.Combine(root, "b.txt"), Path.Combine(root, "C.MKV"),
                                   Path.Combine(folder, "d.mp4"), Path.Combine(folder, "e.mp3"), Path.Combine(folder, "inner", "f.avi") };
                foreach (string file in files)
                    File.WriteAllText(file, "");

                // Keeps a.avi and C.MKV, so the extension check ignores case, and drops b.txt and
                // the missing path. From the folder it keeps only d.mp4, because e.mp3 is not
                // video and inner/f.avi is not at the top level. The order follows the input.
                string[] kept = Helpers.BuildFileListFromDrop(new[] { files[0], files[1], files[2], folder, Path.Combine(root, "missing.avi") });

                Assert.Equal(new[] { files[0], files[2], files[3] }, kept.Select(Path.GetFullPath));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
