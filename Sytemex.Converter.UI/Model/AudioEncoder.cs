using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sytemex.Converter.UI.Model
{
	/// <summary>
	/// AudioEncoder class
	/// </summary>
	public class AudioEncoder
	{
		#region private fields
		/// <summary>
		/// The Auto entry passes no encoder name on, so the codec is left to the output format; it
		/// is the same instance as the first list entry.
		/// </summary>
		private static AudioEncoder _audioEncoderAuto = new AudioEncoder( "Auto", string.Empty );
		private static List<AudioEncoder> _lstAudioEncoders = null;
		private static ReadOnlyCollection<AudioEncoder> _audioEncoderCollections = null;

		#endregion

		#region Properties

		/// <summary>
		/// The name shown to the user.
		/// </summary>
		public string AudioEncoderString { get; private set; }
		/// <summary>
		/// The name OutputVideoOptions.SetAudioCodec maps to a codec, for example "MP3" to
		/// "libmp3lame".
		/// </summary>
		internal string AudioEncoderValue { get; private set; }

		#endregion

		#region Constructor (private)

		private AudioEncoder( string strAudioEncoder, string strAudioEncoderValue )
		{
			AudioEncoderString	= strAudioEncoder;
			AudioEncoderValue	= strAudioEncoderValue;
		}

		#endregion // Constructor (private)

		#region public properties

		/// <summary>
		/// Returns read-only collection of the audio encoders.
		/// </summary>
		public static ReadOnlyCollection<AudioEncoder> AudioEncoders
		{
			get
			{
				if( _audioEncoderCollections == null )
				{
					_lstAudioEncoders = GetCollection();
					_audioEncoderCollections = new ReadOnlyCollection<AudioEncoder>( _lstAudioEncoders );
				}
				return _audioEncoderCollections;
			}
		}
		#endregion // public properties

		#region private methods

		private static List<AudioEncoder> GetCollection()
		{
			return new List<AudioEncoder>
				{
					_audioEncoderAuto,
					new AudioEncoder( "AAC", "AAC"),
					new AudioEncoder( "AC3", "AC3"),
					new AudioEncoder( "FLAC", "FLAC"),
					new AudioEncoder( "MP3", "MP3"),
				};
		}

		#endregion // private methods

		public static AudioEncoder AudioEncoderAuto
		{
			get
			{
				return _audioEncoderAuto;
			}
		}
	}
}
