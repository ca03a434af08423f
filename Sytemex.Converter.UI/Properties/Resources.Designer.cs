namespace Sytemex.Converter.UI.Properties
{
    /// <summary>
    /// Strongly typed access to the strings of Resources.resx, in the UI culture when a
    /// Resources.&lt;code&gt;.resx holds it.
    /// </summary>
    public static class Resources
    {
        private static System.Resources.ResourceManager _resourceManager;

        private static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new System.Resources.ResourceManager("Sytemex.Converter.UI.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }

        public static string Add { get { return ResourceManager.GetString("Add"); } }
        public static string Back { get { return ResourceManager.GetString("Back"); } }
        public static string ButtonAddFilesMore { get { return ResourceManager.GetString("ButtonAddFilesMore"); } }
        public static string ButtonLikeLink { get { return ResourceManager.GetString("ButtonLikeLink"); } }
        public static string ButtonLikeNormal { get { return ResourceManager.GetString("ButtonLikeNormal"); } }
        public static string ButtonLikeOver { get { return ResourceManager.GetString("ButtonLikeOver"); } }
        public static string ButtonSplitFilesNormal { get { return ResourceManager.GetString("ButtonSplitFilesNormal"); } }
        public static string Close { get { return ResourceManager.GetString("Close"); } }
        public static string Copy { get { return ResourceManager.GetString("Copy"); } }
        public static string Cut { get { return ResourceManager.GetString("Cut"); } }
        public static string Delete { get { return ResourceManager.GetString("Delete"); } }
        public static string FileNotSupportedAlertFormFileNotSupportedText { get { return ResourceManager.GetString("FileNotSupportedAlertFormFileNotSupportedText"); } }
        public static string FormConvertParametersSplitFiles { get { return ResourceManager.GetString("FormConvertParametersSplitFiles"); } }
        public static string FormDeviceSettingsVideoQuality { get { return ResourceManager.GetString("FormDeviceSettingsVideoQuality"); } }
        public static string FormSubtitleSelectFileText { get { return ResourceManager.GetString("FormSubtitleSelectFileText"); } }
        public static string FormatSettingsCustomFrame { get { return ResourceManager.GetString("FormatSettingsCustomFrame"); } }
        public static string FormatSettingsOriginalFrame { get { return ResourceManager.GetString("FormatSettingsOriginalFrame"); } }
        public static string FreeVideoConvertor { get { return ResourceManager.GetString("FreeVideoConvertor"); } }
        public static string Help { get { return ResourceManager.GetString("Help"); } }
        public static string LinkToSite { get { return ResourceManager.GetString("LinkToSite"); } }
        public static string Maximize { get { return ResourceManager.GetString("Maximize"); } }
        public static string Minimize { get { return ResourceManager.GetString("Minimize"); } }
        public static string Paste { get { return ResourceManager.GetString("Paste"); } }
        public static string ProducrVersion { get { return ResourceManager.GetString("ProducrVersion"); } }
        public static string Settings { get { return ResourceManager.GetString("Settings"); } }
        public static string Site { get { return ResourceManager.GetString("Site"); } }
        public static string WaitItemsAddingFormCurrentProcessingText { get { return ResourceManager.GetString("WaitItemsAddingFormCurrentProcessingText"); } }
    }
}
