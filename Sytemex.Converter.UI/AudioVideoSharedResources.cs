/*
 * Supplies the product name, version and quality label that differ between the audio and video
 * editions, choosing each by Config.IsAudio. The two main-window values are worked out on first
 * read and cached in static fields, so a later change of Config.IsAudio does not affect them. The
 * options name and the quality label are evaluated again on every read.
 */
using Sytemex.Converter.UI.Model;

namespace Sytemex.Converter.UI
{
    public static class AudioVideoSharedResources
    {
        public static string OptionsProductName
        {
            get
            {
                if (Config.IsAudio)
                    return "Free Audio Converter";
                else
                    return Properties.Resources.FreeVideoConvertor;
            }
        }

        public static string VideoQualityText
        {
            get
            {
                return Config.IsAudio ? "Audio quality" : Properties.Resources.FormDeviceSettingsVideoQuality;
            }            
        }

        public static string MainWindowProductName
        {
            get
            {
                // An empty cache means not yet computed, so a resource that itself returns an
                // empty string is looked up again on each read.
                if (string.IsNullOrEmpty(_mainWindowProductName))
                {
                    if (Config.IsAudio)
                        _mainWindowProductName = "Free Audio Converter";
                    else
                        _mainWindowProductName = Properties.Resources.FreeVideoConvertor;
                }

                return _mainWindowProductName;
            }
        }

        public static string MainWindowProductVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_mainWindowProductVersion))
                {
                    if (Config.IsAudio)
                        _mainWindowProductVersion = "1.0";
                    else
                        _mainWindowProductVersion = Properties.Resources.ProducrVersion;
                }

                return _mainWindowProductVersion;
            }
        }

        /// <summary>
        /// Both caches start empty so that the first read of each property fills it.
        /// </summary>
        private static string _mainWindowProductName = string.Empty;
        private static string _mainWindowProductVersion = string.Empty;
    }
}
