/*
 * Holds the persisted user settings as one lazily loaded instance, kept as an XML file under the
 * local application data folder. The first read of Instance deserializes the file. If that fails
 * for any reason, a default instance is built, saved and used instead. Save writes the
 * serializable public properties back to the same path unless NeedSave is false. Reload drops the
 * cached instance, so the next Instance access reads the file again.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.Model
{
    public class Config
    {
        private const string _configFileNameAudio = "";
        private const string _configFileNameVideo = "\\SytemexVideoConverterSettings.cfg";
        private static readonly object _instanceLock = new object();
        private static Config _instance;
        private static readonly bool _isAudio = false;
        public static bool IsAudio
        {
            get { return _isAudio; }
        }
        private static readonly bool _shouldLog = false;
        public static bool ShouldWriteLog
        {
            get { return _shouldLog; }
        }

        [XmlIgnore]
        public static Config Instance
        {
            get
            {
                // The lock makes concurrent first callers share one read of the file instead of
                // each creating an instance.
                lock (_instanceLock)
                {
                    if (_instance == null)
                        _instance = ReadConfigSettingFromFile();
                }
                return _instance;
            }
        }

        [XmlIgnore]
        public bool HasChanged { get; set; }

        public string ActiveLanguage { get; set; }
        public DateTime LastCheckDateAndTime { get; set; }
        public bool CheckUpdates { get; set; }
        public bool NeedSave { get; set; }
        public string CurrentSkinFileName { get; set; }
        public bool IsNotVisibleThemeButton { get; set; }
        public bool IsNotVisibleLikeButton { get; set; }
        private static Config ReadConfigSettingFromFile()
        {
            try
            {
                string configFilePath = ConfigFileFullName;
                Logger.Instance.WriteInfo("Settings file: " + configFilePath);
                using (FileStream fs = File.OpenRead(configFilePath))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(Config));
                    return (Config)ser.Deserialize(fs);
                }
            }
            catch (Exception ex)
            {
                // Any failure lands here, such as a missing file or malformed XML. Saving the
                // defaults at once leaves a readable file for the next start.
                Logger.Instance.WriteError("Config.Insance", "Couldn't deserialize - creating new instance", ex);
                Config config = new Config();
                config.Save();
                return config;
            }
        }

        public static string ConfigFileFullName
        {
            get
            {
                // IsAudio is fixed to false, so the video file name is used. Because that name
                // starts with a backslash, the file sits directly in the local application data
                // folder.
                return Environment.GetFolderPath(
                                      Environment.SpecialFolder.LocalApplicationData) +
                                      ConfigFileName;
            }
        }
        public static string SkinsFolder
        {
            get
            {
                // The trailing backslash lets callers append a file name directly.
                return Environment.GetFolderPath(
                                      Environment.SpecialFolder.LocalApplicationData) + "\\SytemexVideoConverter\\Skins\\";
            }
        }

        public static string PlaylistFolder
        {
            get
            {
                return Environment.GetFolderPath(
                                      Environment.SpecialFolder.LocalApplicationData) + "\\SytemexVideoConverter\\playlists\\";
            }
        }
        public static string ConfigFileName
        {
            get
            {
                return IsAudio? _configFileNameAudio:_configFileNameVideo;
            }
        }

        public static void Reload()
        {
            _instance = null;
        }
        /// <summary>
        /// Defaults for a new instance: no update check recorded yet, update checks on, and saving
        /// enabled.
        /// </summary>
        private Config()
        {
            LastCheckDateAndTime = DateTime.MinValue;
            CheckUpdates = true;
            NeedSave = true;
        }

        public void Save()
        {
            if (!NeedSave) return;
            String saveFileName = ConfigFileFullName;
            try
            {
                // FileMode.Create replaces any existing file, so the whole file is rewritten from
                // this instance each time. Errors are logged rather than thrown.
                using (
                    FileStream fs = new FileStream(
                        saveFileName,
                        FileMode.Create))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(Config));
                    ser.Serialize(fs, this);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteError("Config.Save()", "Error while saving config file:", ex);
            }
        }

    }
}
