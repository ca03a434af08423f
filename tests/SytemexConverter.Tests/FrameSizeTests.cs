// Tests of the frame rules: ScalingModule fits the source into a device's frame, FrameSizes names
// the known sizes.
using Sytemex.Converter.UI.Model;
using Xunit;

namespace SytemexConverter.Tests
{
    public class FrameSizeTests
    {
        /// <summary>
        /// Worked examples. Fitting 1280x720 into 720x576, the width limits and the height is
        /// 720*720/1280 = 405, taken down to the even 404. Fitting 333x640, the height limits and
        /// 333*576/640 = 299.7 becomes 298. A source height of zero gives null.
        /// </summary>
        [Theory]
        [InlineData(720, 576, 1280, 720, "720x404", "")]
        [InlineData(720, 576, 333, 640, "298x576", "")]
        [InlineData(1280, 720, 1920, 1080, "1280x720", "hd720")]
        [InlineData(720, 576, 1280, 0, null, null)]
        public void ScaleKeepsTheAspectInsideTheBoxWithEvenSides(int boxWidth, int boxHeight, int sourceWidth, int sourceHeight, string size, string code)
        {
            FrameSize frameSize = ScalingModule.Scale(boxWidth, boxHeight, sourceWidth, sourceHeight);

            Assert.Equal(size, frameSize == null ? null : frameSize.ToString());
            Assert.Equal(code, frameSize == null ? null : frameSize.Code);
        }

        /// <summary>
        /// 320x180 becomes 320x200, which shares its width. 720x404 is already known and is kept.
        /// </summary>
        [Theory]
        [InlineData(320, 180, "320x200")]
        [InlineData(720, 404, "720x404")]
        public void RecommendGivesTheSmallestKnownFrameSharingASide(int width, int height, string recommended)
        {
            Assert.Equal(recommended, ScalingModule.Recommend(new FrameSize(width, height)).ToString());
        }
    }
}
