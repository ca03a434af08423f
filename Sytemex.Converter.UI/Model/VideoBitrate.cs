/*
 * Fixed list of video bitrate choices, each a display label paired with a numeric value. The
 * private constructor means only the instances created here exist, so the Auto object from
 * VideoBitrateAuto is the same object as the first entry of the list. The read-only collection is
 * built on first access and then cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sytemex.Converter.UI.Model
{
    public class VideoBitrate
    {
        #region Static
        /// <summary>
        /// Auto carries the value 0 and is shared by VideoBitrateAuto and the collection.
        /// </summary>
        static VideoBitrate _videoBitrateAuto = new VideoBitrate("Auto", 0);
        static List<VideoBitrate> _lstVideoBitrates = null;
        static ReadOnlyCollection<VideoBitrate> _videoBitratesCollections = null;
        #endregion

        int _bitrate;
        string _bitrateString;
        internal int Bitrate { get { return _bitrate; } private set { _bitrate = value; } }
        public string BitrateString { get { return _bitrateString; } private set { _bitrateString = value; } }
        private VideoBitrate(string strBitrate, int bitrate)
        {
            Bitrate = bitrate;
            BitrateString = strBitrate;
        }
        public static ReadOnlyCollection<VideoBitrate> VideoBitrates
        {
            get
            {
                // Built once on the first read; later reads return the same read-only wrapper over
                // the same list.
                if (_videoBitratesCollections == null)
                {
                    _lstVideoBitrates = GetCollection();
                    _videoBitratesCollections = new ReadOnlyCollection<VideoBitrate>(_lstVideoBitrates);
                }
                return _videoBitratesCollections;
            }
        }

        private static List<VideoBitrate> GetCollection()
        {
            // Auto comes first, followed by values doubling from 100 up to 12800.
            return new List<VideoBitrate>() {
                                        _videoBitrateAuto,
                                        new VideoBitrate("100",100),
                                        new VideoBitrate("200",200),
                                        new VideoBitrate("400",400),
                                        new VideoBitrate("800",800),
                                        new VideoBitrate("1600",1600),
                                        new VideoBitrate("3200",3200),
                                        new VideoBitrate("6400",6400),
                                        new VideoBitrate("12800",12800)
        };
        }

        /// <summary>
        /// Returns the label, such as "Auto" or "800", which is what a list showing these objects
        /// displays.
        /// </summary>
        public override string ToString()
        {
            return _bitrateString;
        }
        public static VideoBitrate VideoBitrateAuto
        {
            get
            {
                return _videoBitrateAuto;
            }
        }
    }
}
