using CAVEditLib;

namespace Sytemex.Converter.UI.Model
{
	class CTMWMV : CTMFormat
	{
		#region ConversionTaskManager implements

		/// <summary>
		/// Any encoder other than exactly "wmv1" (WMV7) or "wmv2" (WMV8) is replaced by "wmv2".
		/// </summary>
		protected override OutputFileParameters CreateConversionParameters(FileForConvert file, CVideoStreamInfo videoStream)
		{
			var parameters = base.CreateConversionParameters(file, videoStream);
			if (parameters.VideoEncoder != "wmv1" && parameters.VideoEncoder != "wmv2")
				parameters.VideoEncoder = "wmv2";
			return parameters;
		} 
		#endregion ConversionTaskManager implements
	}
}
