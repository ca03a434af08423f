/*
 * Conversion settings for items chosen from the format list: they take the shared defaults, mark
 * the parameters as custom, and give DivX output a fixed frame rate when the item leaves it open.
 */
using System;
using CAVEditLib;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.Model
{
    class CTMFormat : ConversionTaskManager
    {
        #region Overriden methods
        protected override OutputFileParameters CreateConversionParameters(FileForConvert file, CVideoStreamInfo videoStream)
        {
            OutputFileParameters parameter = base.CreateConversionParameters(file, videoStream);
            parameter.IsCustom = true;
            DeviceItemBase item = DeviceManager.Instance.SelectedDeviceItem;
            // A frame rate of 0 or -1 on a DivX item becomes 25; other codecs keep the item's
            // value.
            if (item != null && item.VideoCodec == "DivX" && (item.FrameRate == 0 || item.FrameRate == -1))
                parameter.FrameRate = 25;
            return parameter;
        }
        #endregion
    }
}
