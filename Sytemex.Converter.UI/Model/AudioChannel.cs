/*
 * Provides a fixed, lazily built set of audio channel choices, each pairing a display label with a
 * channel count. The private constructor means the only instances are the ones made here. The
 * first read of AudioChannels builds the list once, and later reads return that same read-only
 * wrapper, whose first entry is the shared AudioChannelAuto instance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sytemex.Converter.UI.Model
{
	public class AudioChannel
	{
		#region private fields
		/// <summary>
		/// Shared with the list, so AudioChannelAuto and AudioChannels[0] are the same object and a
		/// reference comparison between them holds; it carries -1 rather than a real channel count.
		/// </summary>
		private static AudioChannel _audioChannelAuto = new AudioChannel( "Auto", -1 );
		private static List<AudioChannel> _lstAudioChannels = null;
		private static ReadOnlyCollection<AudioChannel> _audioChannelsCollections = null;

		#endregion

		#region public properties

		public string ChannelType { get; private set; }
		public int Channels { get; private set; }

		#endregion // public properties

		#region Constructor (private)

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strAudioChannel"></param>
		/// <param name="channels"></param>
		private AudioChannel( string strAudioChannel, int channels )
		{
			ChannelType		= strAudioChannel;
			Channels		= channels;
		}

		#endregion // Constructor (private)

		#region public properties

		/// <summary>
		/// Returns read-only collection of the AudioChannels.
		/// </summary>
		public static ReadOnlyCollection<AudioChannel> AudioChannels
		{
			get
			{
				if( _audioChannelsCollections == null )
				{
					_lstAudioChannels = GetCollection();
					_audioChannelsCollections = new ReadOnlyCollection<AudioChannel>( _lstAudioChannels );
				}
				return _audioChannelsCollections;
			}
		}
		#endregion // public properties

		#region private methods

		/// <summary>
		/// private utility method to store these AudioChannels in a list
		/// </summary>
		private static List<AudioChannel> GetCollection()
		{
			return new List<AudioChannel>
				{
					_audioChannelAuto,
					new AudioChannel( "Mono", 1),
					new AudioChannel( "Stereo", 2),
				};
		}

		#endregion // private methods

		public static AudioChannel AudioChannelAuto
		{
			get
			{
				return _audioChannelAuto;
			}
		}
	}
}
