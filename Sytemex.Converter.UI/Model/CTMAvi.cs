/*
 * Conversion settings and post-processing for the AVI output format: it takes the custom
 * parameters of the format manager, decides the IsUseMp4Extension flag from the selected codec,
 * and once a conversion finishes renames the result file to the .avi extension before marking it
 * as converted.
 */
using System;
using System.IO;
using CAVEditLib;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.Model
{
    class CTMAvi: CTMFormat
    {
        #region Overriden methods
        internal override void OnCompleted()
        {
            Rename();
            base.OnCompleted();   
        }
        protected override OutputFileParameters CreateConversionParameters(FileForConvert file, CVideoStreamInfo videoStream)
        {
            OutputFileParameters parameter = base.CreateConversionParameters(file, videoStream);
            #region DivX?
            DeviceItemFormat item = DeviceManager.Instance.SelectedDeviceItem as DeviceItemFormat;
            // The flag is cleared only for the OGG, WMV7 and WMV8 codecs; any other codec, or a
            // selected item that is not a format item, sets it.
            if (item != null && (item.VideoCodec == "OGG" || item.VideoCodec == "WMV7" || item.VideoCodec == "WMV8"))
                parameter.IsUseMp4Extension = false;
            else parameter.IsUseMp4Extension = true;
            #endregion
            return parameter;
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Renaming happens before base.OnCompleted, so the file is marked converted only after
        /// FileInfoResultConvert points at the renamed file; File.Move throws if a file with the
        /// new name already exists.
        /// </summary>
        private void Rename()
        {
            string newFileName = Path.ChangeExtension(_file.FileInfoResultConvert.FullName, "avi");
            File.Move(_file.FileInfoResultConvert.FullName, newFileName);
            _file.FileInfoResultConvert = new FileInfo(newFileName);
        }
        #endregion
    }
}
