using CAVEditLib;

namespace Sytemex.Converter.UI.Model
{
	class CTMWMV : CTMFormat
	{
		#region ConversionTaskManager implements

		/// <summary>
		/// Any encoder other than exactly "WMV7" or "WMV8" (case-sensitive) is replaced by "wmv2".
		/// </summary>
		protected override OutputFileParameters CreateConversionParameters(FileForConvert file, CVideoStreamInfo videoStream)
		{
			var parameters = base.CreateConversionParameters(file, videoStream);
			if (parameters.VideoEncoder != "WMV7" && parameters.VideoEncoder != "WMV8")
				parameters.VideoEncoder = "wmv2";
			return parameters;
		} 
		#endregion ConversionTaskManager implements
	}
}
