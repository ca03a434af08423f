using System;
using CAVEditLib;

namespace Sytemex.Converter.UI.Model
{
    class CTMFlash: ConversionTaskManager
    {
        #region Overriden methods
        protected override OutputFileParameters CreateConversionParameters(FileForConvert file, CVideoStreamInfo videoStream)
        {
            OutputFileParameters parameter = base.CreateConversionParameters(file, videoStream);
            // Only 0 is replaced with 22050; -1 passes through.
            if (parameter.AudioSampleRate == 0) parameter.AudioSampleRate = 22050;
            return parameter;
        }
        #endregion
    }
}
