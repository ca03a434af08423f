/*
 * Produces the small preview pictures for one input file. Audio files get a single image from a
 * helper. For video, the converter must already have the file loaded; it is sought to five points
 * of the duration, a frame is decoded at each, and each frame is scaled into a WPF thumbnail 55
 * pixels high. A failing grab or resize is logged and yields a null picture or an empty bitmap, so
 * the video set still holds five entries.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using CAVEditLib;
using Sytemex.Converter.UI.Utils;
using Sytemex.Converter.UI.ViewModel;

namespace Sytemex.Converter.UI.Model
{
    using System.Windows;

    using Rectangle = System.Drawing.Rectangle;

    internal static class VideoImagesExtractor
    {
        public static void SetFileImages(ICAVConverter converter, FileForConvert file)
        {
            if (Config.IsAudio)
                file.PictureVideo = Helpers.CreateFileImage(file.FileInfo.FullName);
            else
                GetTapeImagesByVideoFile(file, converter);
        }

        private static void GetTapeImagesByVideoFile(FileForConvert file, ICAVConverter converter)
        {
            // The flag stays true while the five frames are decoded and scaled, and is cleared
            // only after SetImages has received them.
            file.IsLoadImagesByVideo = true;
            // Frames are taken at 20, 40, 60, 80 and 90 percent of Duration, rounded to whole
            // values; for a Duration of 1000 the seeks go to 200, 400, 600, 800 and 900. Each
            // frame is resized before the next seek starts.
            var images = new[] {
                                ChangeSizeImage(GettingImageByVideo((long) Math.Round(0.2*file.Duration), converter)),
                                ChangeSizeImage(GettingImageByVideo((long) Math.Round(0.4*file.Duration), converter)),
                                ChangeSizeImage(GettingImageByVideo((long) Math.Round(0.6*file.Duration), converter)),
                                ChangeSizeImage(GettingImageByVideo((long) Math.Round(0.8*file.Duration), converter)),
                                ChangeSizeImage(GettingImageByVideo((long) Math.Round(0.9*file.Duration), converter))
            };
            file.SetImages(images);
            file.IsLoadImagesByVideo = false;
            Logger.Instance.WriteInfo("GetTapeImagesByVideoFile()", "Finished reading snapshots from \"" + file.FileInfo.Name + "\"");
        }

        private static Image GettingImageByVideo(long time, ICAVConverter converter)
        {
            try
            {
                // A seek failure thrown from SeekValidFrame becomes a null picture here rather
                // than reaching the caller.
                SeekValidFrame(time, converter);
                return PictureDispHost.GetPictureFromIPicture(converter.AVPrope.CurrentPicture);
            }
            catch (Exception exc)
            {
                Logger.Instance.WriteError("VideoRenderer.GettingImageByVideo()", "Error retrieving picture ", exc);
                return null;
            }
        }

        private static void SeekValidFrame(long time, ICAVConverter converter)
        {
            // If the decoded frame's picture type is unknown, the seek is repeated at time+1 up to
            // time+7, so at most eight seeks are made; the last frame reached is used even if its
            // type is still unknown.
            int offset = 1;
            SeekForFrame(time, converter);
            var frameInfo = converter.AVPrope.FrameInfo;
            while ((frameInfo.PictureType == CPictureType.ptUnknown) && offset < 8)
            {
                SeekForFrame(time + offset, converter);
                frameInfo = converter.AVPrope.FrameInfo;
                offset++;
            }
        }

        private static void SeekForFrame(long time, ICAVConverter converter)
        {
            // The three seek modes are tried in this order, each only when the one before returned
            // false; the ArgumentException is thrown only when all three fail.
            if (!converter.AVPrope.Seek(time, CSeekFlag.sfAnyKeyFrame) &&
                !converter.AVPrope.Seek(time, CSeekFlag.sfAnyFrame) &&
                !converter.AVPrope.Seek(time, CSeekFlag.sfFrameOfType))
            {
                throw new ArgumentException("Couldn't seek to the specified time frame.", "time");
            }
            // Decoding at the new position makes FrameInfo and CurrentPicture describe the frame
            // just reached.
            converter.AVPrope.Decode(-1);
        }

        private static BitmapImage ChangeSizeImage(Image image)
        {
            try
            {
                AppVM.DoEvents();
                // Height is fixed at 55 and the width keeps the aspect ratio, truncated: a
                // 1920x1080 frame becomes 97x55. A null image from a failed grab throws here and
                // ends in the catch.
                var imageSize = new System.Drawing.Size { Height = 55, Width = (int)(55d * image.Width / image.Height) };
                var thumbnail = new BitmapImage();
                thumbnail.BeginInit();
                thumbnail.StreamSource = new MemoryStream();
                // The source image is disposed once it has been scaled, so it cannot be used
                // afterwards.
                using (image)
                using (var bitmap = new Bitmap(image, imageSize))
                {
                    bitmap.Save(thumbnail.StreamSource, System.Drawing.Imaging.ImageFormat.Bmp);
                }

                // Save leaves the stream at its end; rewinding lets EndInit read the bitmap from
                // the first byte.
                thumbnail.StreamSource.Position = 0;
                thumbnail.EndInit();
                return thumbnail;
            }
            catch (Exception exc)
            {
                Logger.Instance.WriteError("VideoRenderer.GettingImageByVideo()", "Error retrieving picture ", exc);
                // An empty BitmapImage keeps this slot filled in the five-image array.
                return new BitmapImage();
            }
        }
    }
}
