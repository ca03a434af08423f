namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Fits the source frame into the frame of the chosen device or format.
    /// </summary>
    internal static class ScalingModule
    {
        /// <summary>
        /// The largest size with the source's aspect that fits the box, both sides rounded down to
        /// even numbers: a 1280x720 source in a 720x576 box gives 720x404. A known size comes from
        /// FrameSizes, with its code and aspect. Null when a side is missing (0 or less).
        /// </summary>
        internal static FrameSize Scale(int boxWidth, int boxHeight, int sourceWidth, int sourceHeight)
        {
            if (boxWidth <= 0 || boxHeight <= 0 || sourceWidth <= 0 || sourceHeight <= 0)
                return null;

            long width, height;
            // The box is narrower than the source's aspect, so its width is the limit.
            if ((long)boxWidth * sourceHeight <= (long)boxHeight * sourceWidth)
            {
                width = boxWidth;
                height = (long)sourceHeight * boxWidth / sourceWidth;
            }
            else
            {
                height = boxHeight;
                width = (long)sourceWidth * boxHeight / sourceHeight;
            }
            FrameSize frameSize = new FrameSize((int)(width - width % 2), (int)(height - height % 2));
            return FrameSizes.GetFrameSize(frameSize.Code) ?? frameSize;
        }

        /// <summary>
        /// The frame the encoder is given: the smallest known frame that shares a side with the
        /// size and holds it, so a size scaled into a standard frame gets that frame back (176x98
        /// gives qcif 176x144); a size with no such frame is kept. Padding fills the difference.
        /// </summary>
        internal static FrameSize Recommend(FrameSize frameSize)
        {
            FrameSize recommended = frameSize;
            foreach (FrameSize known in FrameSizes.FrameSizesAll)
            {
                bool holds = (known.Width == frameSize.Width && known.Height >= frameSize.Height) ||
                             (known.Height == frameSize.Height && known.Width >= frameSize.Width);
                if (holds && (recommended == frameSize ||
                              known.Width * known.Height < recommended.Width * recommended.Height))
                    recommended = known;
            }
            return recommended;
        }
    }
}
