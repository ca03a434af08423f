/*
 * Offers a fixed set of audio sample-rate choices, each with display text: Auto (-1) followed by
 * 8000, 22050, 44100 and 48000 Hz. Only the private constructor creates instances. The list is
 * built on the first read of AudioSampleRates and then returned as the same read-only wrapper
 * every time. AudioSampleRateAuto returns the very object that heads that list, so comparing a
 * selected item with it by reference identifies Auto.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sytemex.Converter.UI.Model
{
	public class AudioSampleRate
	{
		#region private fields
		/// <summary>
		/// -1 means Auto: the rate is taken from the source (see
		/// ConversionTaskManager.AdjustSampleRate).
		/// </summary>
		private static AudioSampleRate _audioSampleRateAuto = new AudioSampleRate( "Auto", -1 );
		private static List<AudioSampleRate> _lstAudioSampleRates = null;
		private static ReadOnlyCollection<AudioSampleRate> _audioSampleRatesCollections = null;

		#endregion

		#region public properties

		public string SampleRateString { get; private set; }
		public double SampleRate { get; private set; }

		#endregion // public properties

		#region Constructor (private)

		private AudioSampleRate( string strSampleRate, double sampleRate )
		{
			SampleRateString	= strSampleRate;
			SampleRate			= sampleRate;
		}

		#endregion // Constructor (private)

		#region public properties

		/// <summary>
		/// Returns read-only collection of the sample rates.
		/// </summary>
		public static ReadOnlyCollection<AudioSampleRate> AudioSampleRates
		{
			get
			{
				if( _audioSampleRatesCollections == null )
				{
					_lstAudioSampleRates = GetCollection();
					_audioSampleRatesCollections = new ReadOnlyCollection<AudioSampleRate>( _lstAudioSampleRates );
				}
				return _audioSampleRatesCollections;
			}
		}
		#endregion // public properties

		#region private methods

		private static List<AudioSampleRate> GetCollection()
		{
			// Auto is added first so that it is item 0 of the list and the default entry in any
			// list bound to it.
			return new List<AudioSampleRate>
				{
					_audioSampleRateAuto,
					new AudioSampleRate( "8000 Hz", 8000),
					new AudioSampleRate( "22050 Hz", 22050),
					new AudioSampleRate( "44100 Hz", 44100),
					new AudioSampleRate( "48000 Hz", 48000),
				};
		}

		#endregion // private methods

		public static AudioSampleRate AudioSampleRateAuto
		{
			get
			{
				return _audioSampleRateAuto;
			}
		}
	}
}
