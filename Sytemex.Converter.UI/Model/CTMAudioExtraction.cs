using System;

namespace Sytemex.Converter.UI.Model
{
	internal class CTMAudioExtraction : CTMFormat
	{
		internal override void SetOutputOptions(CAVEditLib.ICAVConverter converter, OutputVideoOptions options)
		{
			// Set base options
			base.SetOutputOptions(converter, options);
			// Reset what need
    		// Remember original file name: Init() method need it!
			string fileName = converter.OutputOptions.FileName;
			// Everything the base set is dropped here except the file name. The sample rate and
			// channels are then taken from the source's first audio stream.
			converter.OutputOptions.Init();
            converter.OutputOptions.FileName = fileName;

			// Set sample rate
			converter.OutputOptions.AudioSampleRate = Utils.Helpers.GetCorrectSampleRate(converter.AVPrope.FirstAudioStreamInfo.SampleRate);

			// Set channels
			converter.OutputOptions.AudioChannels = converter.AVPrope.FirstAudioStreamInfo.Channels;
		}
	}
}
