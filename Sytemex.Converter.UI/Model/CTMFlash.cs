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
            // An unset (0) or Auto (-1) rate becomes 22050, a rate the flash output takes.
            if (parameter.AudioSampleRate <= 0) parameter.AudioSampleRate = 22050;
            return parameter;
        }
        #endregion
    }
}
