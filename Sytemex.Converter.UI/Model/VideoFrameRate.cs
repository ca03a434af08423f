/*
 * Fixed list of frame-rate choices: Auto, then 10, 15, 25 and 30 fps, each a label with a numeric
 * rate. It uses the same pattern as VideoBitrate: a private constructor, a single shared Auto
 * instance, and a read-only collection built lazily.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace Sytemex.Converter.UI.Model
{
    public class VideoFrameRate
    {
        #region Static
        /// <summary>
        /// Auto's rate is -1 rather than 0, which keeps it distinct from every real rate in the
        /// list.
        /// </summary>
        static VideoFrameRate _videoFrameRateAuto = new VideoFrameRate("Auto", -1);
        static List<VideoFrameRate> _lstVideoFrameRates = null;
        static ReadOnlyCollection<VideoFrameRate> _videoFrameRateCollections = null;
        #endregion

        int _frameRate;
        string _frameRateString;
        internal int FrameRate { get { return _frameRate; } private set { _frameRate = value; } }
        public string FrameRateString { get { return _frameRateString; } private set { _frameRateString = value; } }
        private VideoFrameRate(string strFrameRate, int frameRate)
        {
            FrameRate = frameRate;
            FrameRateString = strFrameRate;
        }

        public static ReadOnlyCollection<VideoFrameRate> VideoFrameRates
        {
            get
            {
                // Built once on the first read; later reads return the same read-only wrapper.
                if (_videoFrameRateCollections == null)
                {
                    _lstVideoFrameRates = GetCollection();
                    _videoFrameRateCollections = new ReadOnlyCollection<VideoFrameRate>(_lstVideoFrameRates);
                }
                return _videoFrameRateCollections;
            }
        }

        private static List<VideoFrameRate> GetCollection()
        {
            return new List<VideoFrameRate>() {
                                        _videoFrameRateAuto,
                                        new VideoFrameRate("10 fps",10),
                                        new VideoFrameRate("15 fps",15),
                                        new VideoFrameRate("25 fps",25),
                                        new VideoFrameRate("30 fps",30)
        };
        }

        /// <summary>
        /// Returns the label, such as "25 fps", for display.
        /// </summary>
        public override string ToString()
        {
            return _frameRateString;
        }
        public static VideoFrameRate VideoFrameRateAuto
        {
            get
            {
                return _videoFrameRateAuto;
            }
        }
    }
}
