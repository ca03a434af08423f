namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Plain conversion of a device item with the base rules.
    /// </summary>
    internal class CTMDefault : ConversionTaskManager
    {
        /// <summary>
        /// The file of the previous SetFileForConvert. The same file comes again when its task is
        /// restarted.
        /// </summary>
        protected FileForConvert _oldFile;

        /// <summary>
        /// A new file starts unfinished, so the flag left by the previous file does not carry
        /// over; a restarted file keeps its state.
        /// </summary>
        internal override void SetFileForConvert(FileForConvert file)
        {
            if (!ReferenceEquals(_oldFile, file))
            {
                _isConversionComplete = false;
                _oldFile = file;
            }
            base.SetFileForConvert(file);
        }
    }
}
