using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Sytemex.Converter.UI.Model;
using Sytemex.Converter.UI.Skins;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.ViewModel
{
    /// <summary>
    /// The application's state shared by the views: which form the main window shows, closing,
    /// the update manager and the skin. The main window is kept in Application.MainWindow rather
    /// than in a field, so that the class also loads where WPF is missing (Logger asks it for the
    /// log folder).
    /// </summary>
    public class AppVM
    {
        #region Private data
        private const string CHANGE_SKIN_MESSAGE = "SytemexVideoConverterChangeSkin";

        private static AppVM _instance;
        private static int _changeSkinMessageId;
        private static Skin _skin;
        #endregion

        #region Constructor
        private AppVM()
        {
            CanClose = true;
            Web = new WebManager(Config.Instance.ActiveLanguage, AppVersion, Config.Instance.LastCheckDateAndTime);
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised by Exit while a conversion runs; the convert form then asks whether to stop.
        /// </summary>
        public event EventHandler OnClosing;

        /// <summary>
        /// Raised when the main window is deactivated.
        /// </summary>
        public event EventHandler OnLostFocus;

        /// <summary>
        /// Raised when the alert about unsupported files has been closed.
        /// </summary>
        public event EventHandler OnAlertClosed;
        #endregion

        #region Properties
        public static AppVM Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new AppVM();
                return _instance;
            }
        }

        /// <summary>
        /// False while the convert form waits for the user to stop or continue before closing.
        /// </summary>
        public bool CanClose { get; set; }

        public WebManager Web { get; private set; }

        public bool MainFormIsVisible
        {
            get { return MainWindow != null && MainWindow.IsVisible && MainWindow.WindowState != WindowState.Minimized; }
        }

        public static FlowDirection FlowDirection
        {
            get { return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight; }
        }

        public static Version AppVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        /// <summary>
        /// The window message by which a skin installer tells the running program that the skin
        /// in the config has changed.
        /// </summary>
        public static int ChangeSkinMessageId
        {
            get
            {
                if (_changeSkinMessageId == 0)
                    _changeSkinMessageId = RegisterWindowMessage(CHANGE_SKIN_MESSAGE);
                return _changeSkinMessageId;
            }
        }

        private static MainWindow MainWindow
        {
            get { return Application.Current == null ? null : Application.Current.MainWindow as MainWindow; }
        }
        #endregion

        #region Forms
        internal void SetMainWindow(MainWindow mainWindow)
        {
            Application.Current.MainWindow = mainWindow;
            mainWindow.Deactivated += MainWindow_Deactivated;
        }

        internal void ShowStartForm()
        {
            MainWindow.SetStartForm();
        }

        internal void ShowFileListToConvert()
        {
            MainWindow.SetWorkForm();
        }

        internal void SetConvertForm()
        {
            MainWindow.SetConvertForm();
        }

        internal void SetWaitForm()
        {
            MainWindow.SetWaitForm();
        }

        internal void RemoveWaitForm()
        {
            MainWindow.RemoveWaitForm();
        }

        internal void ShowFileAlertForm(string[] files)
        {
            MainWindow.ShowFileAlertForm(files);
        }

        internal void CloseFileAlertForm()
        {
            MainWindow.CloseFileAlertForm();
            if (OnAlertClosed != null)
                OnAlertClosed(this, EventArgs.Empty);
        }

        /// <summary>
        /// The main window's left edge inside its shadow margin, in screen units.
        /// </summary>
        internal double CalcLeftForWindow()
        {
            return MainWindow.Left + MainWindow.DeltaShadow;
        }

        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            if (OnLostFocus != null)
                OnLostFocus(this, EventArgs.Empty);
        }
        #endregion

        #region Exit
        /// <summary>
        /// While a conversion runs, OnClosing lets the convert form ask first; it clears CanClose
        /// and calls Exit again once the conversion is stopped. Otherwise the update check's date
        /// and the config are saved, the renderer is freed and the application shuts down.
        /// </summary>
        internal void Exit()
        {
            if (VideoRenderer.Instance.IsConvertingFiles && OnClosing != null)
                OnClosing(this, EventArgs.Empty);
            if (!CanClose)
                return;

            Config.Instance.LastCheckDateAndTime = Web.LastCheck;
            Config.Instance.Save();
            VideoRenderer.Instance.Dispose();
            Application.Current.Shutdown();
        }
        #endregion

        #region Static helpers
        /// <summary>
        /// Lets the dispatcher run the work queued before this call, so the forms are redrawn
        /// during long work on the UI thread.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f => ((DispatcherFrame)f).Continue = false), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// The program's folder in the local application data, created if needed; it ends with a
        /// separator, so a file name can be appended.
        /// </summary>
        public static string GetFolderForSaveLog()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "SytemexVideoConverter") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static bool IsItunesAvailable()
        {
            return Type.GetTypeFromProgID("iTunes.Application") != null;
        }

        /// <summary>
        /// Handles ChangeSkinMessageId: the config is read again and the skin it names is loaded.
        /// </summary>
        public static void OnChangeSkin()
        {
            Config.Reload();
            LoadSkin();
        }

        /// <summary>
        /// Replaces the loaded skin with the one Config.CurrentSkinFileName names, if any; the
        /// options form offers to reset the theme while a skin is loaded.
        /// </summary>
        internal static void LoadSkin()
        {
            if (_skin != null)
                _skin.Unload();
            _skin = null;

            string fileName = Config.Instance.CurrentSkinFileName;
            if (!String.IsNullOrEmpty(fileName))
            {
                try
                {
                    Skin skin = new FileSkin(fileName);
                    skin.Load();
                    _skin = skin;
                }
                catch (Exception ex)
                {
                    Skin.Null.Unload();
                    Logger.Instance.WriteError("AppVM.LoadSkin()", "Couldn't load skin \"" + fileName + "\"", ex);
                }
            }
            OptionsFormVM.IsVisibleButtonResetTheme = _skin != null;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string message);
        #endregion
    }
}
