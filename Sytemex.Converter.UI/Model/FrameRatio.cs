/*
 * Holds two shared aspect ratios, 4:3 and 16:9, each with its label, a rounded decimal ratio, and
 * width and height terms. The constructor is private, so only these two instances are made, though
 * their properties can still be set.
 */
namespace Sytemex.Converter.UI.Model
{
    internal class FrameRatio
    {
        /// <summary>
        /// The decimals are cut to four places, so 4:3 holds 1.3333, not 4/3.
        /// </summary>
        private static FrameRatio _ratio4x3 = new FrameRatio("4:3", 1.3333, 4, 3);
		private static FrameRatio _ratio16x9 = new FrameRatio("16:9", 1.7777, 16, 9);

        internal static FrameRatio Aspect4x3
        {
            get { return _ratio4x3; }
        }

        internal static FrameRatio Aspect16x9
        {
            get { return _ratio16x9; }
        }

        private FrameRatio(string strAspect, double aspect, int aspectWidth, int aspectHeight)
        {
            AspectRatio = aspect;
            AspectRatioString = strAspect;
            AspectHeight = aspectHeight;
            AspectWidth = aspectWidth;
        }

        internal string AspectRatioString { get; set; }
        internal double AspectRatio { get; set; }
        internal int AspectHeight { get; set; }
        internal int AspectWidth { get; set; }
    }
}
