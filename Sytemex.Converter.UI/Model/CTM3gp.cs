/*
 * Adjusts the conversion parameters built by the base task manager for 3GP output: audio is forced
 * to mono, and low defaults fill in an unset sample rate or bitrate.
 */
using CAVEditLib;

namespace Sytemex.Converter.UI.Model
{
	class CTM3gp:ConversionTaskManager
	{
		#region ConversionTaskManager overrides

		protected override OutputFileParameters CreateConversionParameters(FileForConvert file, CVideoStreamInfo videoStream)
		{
			var parameters = base.CreateConversionParameters(file, videoStream);
			ResetDefaults(parameters);

			return parameters;
		}

		private static void ResetDefaults(OutputFileParameters parameters)
		{
			parameters.AudioChannels = 1;
			// Only 0 or -1 are replaced, so an explicit rate such as 44100 is kept.
			if ( parameters.AudioSampleRate ==0 || parameters.AudioSampleRate==-1)
				parameters.AudioSampleRate = 8000;
			if (parameters.AudioBitrate == 0 || parameters.AudioBitrate == OutputFileParameters.AUDIO_BITRATE_AUTO)
				parameters.AudioBitrate = 7400;

		}
		#endregion ConversionTaskManager overrides

	}
}
