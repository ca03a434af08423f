using System;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Task Manager MPEG: override preset values what need for SVCD/MPEG files
    /// </summary>
    internal class CTMMpeg : CTMFormat
    {
        /// <summary>
        /// Gives the preset, with an MPEG video encoder
        /// </summary>
        protected override OutputFileParameters CreateConversionParameters(Model.FileForConvert file, CAVEditLib.CVideoStreamInfo videoStream)
        {
            OutputFileParameters parameters = base.CreateConversionParameters(file, videoStream);
            // MPEG1 or MPEG2 from the preset is kept. Any other value, including empty, becomes
            // "mpeg2video".
            if (!((parameters.VideoEncoder == "mpeg1video") || (parameters.VideoEncoder == "mpeg2video")))
                parameters.VideoEncoder = "mpeg2video";
            return parameters;
        }
    }
}
