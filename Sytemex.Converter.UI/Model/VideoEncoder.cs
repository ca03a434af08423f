using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sytemex.Converter.UI.Model
{
	/// <summary>
	/// VideoEncoder class
	/// </summary>
	public class VideoEncoder
	{
		#region private fields
		/// <summary>
		/// The Auto entry uses the libxvid codec; it is the same instance as the first list entry,
		/// so reference comparison with VideoEncoderAuto works.
		/// </summary>
		private static VideoEncoder _videoEncoderAuto = new VideoEncoder("libxvid", "Auto");
		private static List<VideoEncoder> _lstVideoEncoders = null;
		private static ReadOnlyCollection<VideoEncoder> _videoEncoderCollections = null;

		#endregion

		#region Properties

		/// <summary>
		/// The codec name passed to ffmpeg, for example "libx264" for "H.264".
		/// </summary>
		internal string VideoEncoderString { get; private set; }
		public string VideoEncoderCodeString { get; private set; }

		#endregion

		#region Constructor (private)

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strVideoEncoder"></param>
		/// <param name="strVideoEncoderCode"></param>
		private VideoEncoder( string strVideoEncoder, string strVideoEncoderCode )
		{
			VideoEncoderString		= strVideoEncoder;
			VideoEncoderCodeString	= strVideoEncoderCode;
		}

		#endregion // Constructor (private)

		#region public properties

		/// <summary>
		/// Returns read-only collection of the video encoders.
		/// </summary>
		public static ReadOnlyCollection<VideoEncoder> VideoEncoders
		{
			get
			{
				// Lazy initialisation without a lock, so two threads arriving at once may each
				// build a list; the entries hold the same values either way.
				if( _videoEncoderCollections == null )
				{
					_lstVideoEncoders = GetCollection();
					_videoEncoderCollections = new ReadOnlyCollection<VideoEncoder>( _lstVideoEncoders );
				}
				return _videoEncoderCollections;
			}
		}
		#endregion // public properties

		#region private methods

		/* #################################################################################
		 * Example of encoding operation with ffmpeg console application:
		 * ffmpeg.exe -hq -i "d:\Input.avi" -s 352x288
		 *            -f mp4 -b 384000 -r 25 -vcodec mpeg4 -acodec aac -async 24
		 *            -ab 128000 -ar 48000 -ac 2  -y  "d:\Ouput.avi"
		 *###################################################################################*/

		/// <summary>
		///  private utility method to store these VideoEncoders in a list
		/// </summary>
		private static List<VideoEncoder> GetCollection()
		{
			return new List<VideoEncoder>
				{
					_videoEncoderAuto,
					new VideoEncoder( "mpeg4", "DivX"),
					new VideoEncoder( "mpeg4", "MPEG4"),
					new VideoEncoder( "libxvid", "XviD"),
					new VideoEncoder( "libx264", "H.264"),
					new VideoEncoder( "mpeg2video", "MPEG2"),
					new VideoEncoder( "mpeg1video", "MPEG1"),
					new VideoEncoder( "wmv1", "WMV7"),
					new VideoEncoder( "wmv2", "WMV8"),
					new VideoEncoder( "libtheora", "OGG"),
				};
		}

		#endregion // private methods

		public static VideoEncoder VideoEncoderAuto
		{
			get
			{
				return _videoEncoderAuto;
			}
		}
	}
}
