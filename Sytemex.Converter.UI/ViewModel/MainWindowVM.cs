/*
 * Backs the main window's bindable state: the window height and position for a custom maximize
 * toggle, the maximize button's visibility, hover shadow and style, a like button and a themes
 * button whose visibility is stored in Config, and commands for the file list context menu. The
 * window calls the internal methods on mouse and click events, and setters raise change
 * notifications so bindings refresh. Maximizing saves Top and WindowHeight before fitting the
 * window to its current screen, and restoring puts both back, so _isMaximaze makes the two steps
 * alternate. The start form resets to normal size and collapses the maximize button, and the work
 * and convert forms show it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

using ICommand = System.Windows.Input.ICommand;

using Sytemex.Converter.UI.Model;
using Application = System.Windows.Application;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

using SystemForms = System.Windows.Forms;
using Screen = System.Windows.Forms.Screen;
using Sytemex.Converter.UI.Properties;

namespace Sytemex.Converter.UI.ViewModel
{
    class MainWindowVM : ViewModelBase
    {
        /// <summary>
        /// Width in pixels of the shadow margin drawn on each side of the window; heights add it
        /// twice so the visible area keeps its size.
        /// </summary>
        readonly int _deltaShadow = 15;
        readonly int _winMinHeight = 650;

        bool _isMaximaze = false;
        double _topNormal = 0.0;
        double _heightNormal = 0.0;
        Visibility _sizeWindowButtonVisibility = Visibility.Visible;
        Visibility _sizeWindowButtonShadowVisibility = Visibility.Hidden;

        static Style _maximizeButtonStyleDefault;
        static Style _maximizeButtonStyleMaxed;

        MainWindow _mainWindow;
        double _windowHeight;
        Style _maximizeButtonStyle;

        bool _isVisibleLikeButton = !Config.Instance.IsNotVisibleLikeButton;
        bool _isVisibleThemeButton = !Config.Instance.IsNotVisibleThemeButton;

        static BitmapImage _likeFacebookImageNormal;
        static BitmapImage _likeFacebookImageOver;
        BitmapImage _likeFacebookImageCurrent;

        /// <summary>
        /// Height including the shadow at top and bottom: 650 + 15 * 2 = 680, used as the initial
        /// and reset height.
        /// </summary>
        private int WinMinHeightConstant
        {
            get { return _winMinHeight + _deltaShadow * 2; }
        }

        internal int MinHeight
        {
            get { return WinMinHeightConstant; }
        }

        public double WindowHeight
        {
            get { return _windowHeight; }
            set
            {
                if (_windowHeight == value)
                    return;

                _windowHeight = value;
                OnPropertyChanged();
            }
        }

        public Visibility SizeWindowButtonVisibility
        {
            // While maximized the getter reports Hidden whatever the stored value is, so
            // BtnMaximazeExecute notifies this property after each toggle.
            get { return _isMaximaze ? Visibility.Hidden : _sizeWindowButtonVisibility; }
            private set
            {
                if (_sizeWindowButtonVisibility == value)
                    return;

                _sizeWindowButtonVisibility = value;
                OnPropertyChanged();
                // IsEnableMaximazeButton reads the stored field rather than this getter, so it
                // stays true while maximized; it is notified here because it comes from the same
                // field.
                OnPropertyChanged("IsEnableMaximazeButton");

                // Hiding or collapsing the button also clears its hover shadow, so no shadow is
                // left over a button that is gone.
                if (value != Visibility.Visible)
                {
                    SizeWindowButtonShadowVisibility = Visibility.Collapsed;
                }
            }
        }

        public bool IsEnableMaximazeButton
        {
            get { return _sizeWindowButtonVisibility == Visibility.Visible; }
        }

        public Visibility SizeWindowButtonShadowVisibility
        {
            get { return _sizeWindowButtonShadowVisibility; }
            private set
            {
                if (_sizeWindowButtonShadowVisibility == value)
                    return;

                // A request to show the shadow is dropped while the button, as its getter reports
                // it, is not Visible; this includes the maximized state.
                if (value == Visibility.Visible && SizeWindowButtonVisibility != Visibility.Visible)
                    return;
                _sizeWindowButtonShadowVisibility = value;
                OnPropertyChanged();
            }
        }

        public FlowDirection FlowDirection
        {
            get { return AppVM.FlowDirection; }
        }

        public XmlLanguage CurrentLanguage
        {
            // Built on each read from the UI culture of the calling thread.
            get { return XmlLanguage.GetLanguage(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag); }
        }

        public MainWindowVM(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
            // Set through the field, so no notification is raised during construction.
            _windowHeight = WinMinHeightConstant;

            // FindResource throws if a key is missing, and the as cast gives null for a resource
            // that is not a Style.
            _maximizeButtonStyleDefault = _mainWindow.FindResource("MaximizeButton") as Style;
            _maximizeButtonStyleMaxed = _mainWindow.FindResource("MaximizeMaxedButton") as Style;
            MaximizeButtonStyle = _maximizeButtonStyleDefault;
        }

        /// <summary>
        /// Restores a maximized window, then sets the minimum height anyway, so a window that was
        /// only resized by the user also returns to 680.
        /// </summary>
        internal void ResetState()
        {
            SetNormalSizeWindow();
            WindowHeight = WinMinHeightConstant;
            LikeFacebookImage = _likeFacebookImageNormal;
        }

        internal void SizeWindowButtonMouseEnter()
        {
            SizeWindowButtonShadowVisibility = Visibility.Visible;
        }

        internal void SizeWindowButtonMouseLeave()
        {
            SizeWindowButtonShadowVisibility = Visibility.Hidden;
        }

        internal void SetStartForm()
        {
            // The reset comes first, so a maximized window is restored before the button that
            // would restore it is collapsed.
            ResetState();
            SizeWindowButtonVisibility = Visibility.Collapsed;
        }

        internal void SetWorkOrConvertForm()
        {
            SizeWindowButtonVisibility = Visibility.Visible;
        }

        private System.Drawing.Rectangle GetCurrentScreenWorkingArea()
        {
            // Gets the Win32 handle so Windows Forms can pick the monitor holding most of the
            // window; WorkingArea leaves out the taskbar.
            IntPtr handle = new WindowInteropHelper(_mainWindow).Handle;
            Screen screen = Screen.FromHandle(handle);
            return screen.WorkingArea;
        }

        internal static void LincToSiteEcecuted(Uri uri)
        {
            // A null URI does nothing; otherwise the absolute URI string is started as a process
            // so the shell opens it.
            if (uri == null)
                return;

            Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
        }

        #region ClearListCommand

        public ICommand ClearListCommand
        {
            get
            {
                return this.GetOrCreateCommand(() => ClearListCommand, this.ClearList);
            }
        }

        public ICommand AddFileCommand
        {
            get
            {
                return this.GetOrCreateCommand(() => AddFileCommand, this.AddFile);
            }
        }

        /// <summary>
        /// The context menu arrives as the command parameter and is closed before the file dialog
        /// opens.
        /// </summary>
        void AddFile(object contextMenu)
        {
            CloseContextMenu(contextMenu);
            FilesController.AddFilesByDialog(false);
        }

        /// <summary>
        /// A parameter that is null or not a ContextMenu is ignored.
        /// </summary>
        static void CloseContextMenu(object contextMenu)
        {
            var menu = contextMenu as ContextMenu;
            if (menu != null)
                menu.IsOpen = false;
        }

        private void ClearList(object contextMenu)
        {
            CloseContextMenu(contextMenu);
            // The list is emptied before the start form is shown.
            FilesController.Instance.ClearCollection();
            AppVM.Instance.ShowStartForm();
        }
        #endregion ClearListCommand

        #region MaximizeButton

        internal void BtnMaximazeExecute()
        {
            if (_isMaximaze)
                SetNormalSizeWindow();
            else
                SetMaxSizeWindow();

            // Raised by hand because the getter depends on _isMaximaze, which has no property of
            // its own.
            OnPropertyChanged("SizeWindowButtonVisibility");
        }

        public Style MaximizeButtonStyle
        {
            get { return _maximizeButtonStyle; }
            // Has no equality check, so every assignment notifies, even one that reapplies the
            // same style.
            set
            {
                _maximizeButtonStyle = value;
                OnPropertyChanged();
            }
        }

        #endregion MaximizeButton

        #region Size window action

        private void SetNormalSizeWindow()
        {
            // When the window is not maximized the method returns at once, so ResetState can call
            // it at any time without moving the window to a stale saved Top.
            if (!_isMaximaze)
                return;
            _isMaximaze = false;

            _mainWindow.Top = _topNormal;
            WindowHeight = _heightNormal;

            // Button MAximize
            MaximizeButtonStyle = _maximizeButtonStyleDefault;
        }

        private void SetMaxSizeWindow()
        {
            if (_isMaximaze)
                return;
            _isMaximaze = true;

            // The normal position and height are saved before they are overwritten; only Top and
            // height change, while the left edge and width stay as they are.
            _topNormal = _mainWindow.Top;
            _heightNormal = WindowHeight;

            // The window is moved up to the shadow margin above its screen's working area and made
            // two margins taller than it, so the drop-shadow border falls just outside the screen
            // edges; e.g. a 1040 px working area at 0 gives a height of 1070 with Top at -15.
            var rectangle = GetCurrentScreenWorkingArea();
            _mainWindow.Top = rectangle.Top - _deltaShadow;
            WindowHeight = rectangle.Height + 2 * _deltaShadow;

            // Button MAximize
            MaximizeButtonStyle = _maximizeButtonStyleMaxed;
        }

        #endregion Size window action

        #region LikeFacebookImage
        public BitmapImage LikeFacebookImage
        {
            get
            {
                // Loads both images on the first read and starts in the normal state; because the
                // images are static, each new instance reloads them on its own first read.
                if (_likeFacebookImageCurrent == null)
                {
                    SetLikeImage();
                    _likeFacebookImageCurrent = _likeFacebookImageNormal;
                }
                return _likeFacebookImageCurrent;
            }
            set
            {
                // Compares references, so only a different image object notifies.
                if (_likeFacebookImageCurrent == value)
                    return;

                _likeFacebookImageCurrent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Both images are loaded from absolute URIs held in the resources; a malformed string
        /// makes the Uri constructor throw.
        /// </summary>
        private static void SetLikeImage()
        {
            _likeFacebookImageNormal = new BitmapImage();
            _likeFacebookImageNormal.BeginInit();
            _likeFacebookImageNormal.UriSource = new Uri(Properties.Resources.ButtonLikeNormal, UriKind.Absolute);
            _likeFacebookImageNormal.EndInit();

            _likeFacebookImageOver = new BitmapImage();
            _likeFacebookImageOver.BeginInit();
            _likeFacebookImageOver.UriSource = new Uri(Properties.Resources.ButtonLikeOver, UriKind.Absolute);
            _likeFacebookImageOver.EndInit();
        }

        internal void ButtonLikeMouseEnter()
        {
            LikeFacebookImage = _likeFacebookImageOver;
        }

        internal void ButtonLikeMouseLeave()
        {
            LikeFacebookImage = _likeFacebookImageNormal;
        }

        internal void ButtonLikeMouseLeftButtonDown()
        {
            LincToSiteEcecuted(new Uri(Properties.Resources.ButtonLikeLink));

            // After the link opens, the like button is hidden and the choice is saved, so it stays
            // hidden on later starts; with it hidden, the themes button can appear.
            IsVisibleLikeButton = false;
            Config.Instance.IsNotVisibleLikeButton = true;
            Config.Instance.Save();
        }
        #endregion

        #region ButtonThemes
        internal void GetThemeClick()
        {
            // The active language fills the path segment, formatted with the invariant culture.
            string link = String.Format(CultureInfo.InvariantCulture,
                "http://videoconverter.example/{0}/themes", Config.Instance.ActiveLanguage);
            LincToSiteEcecuted(new Uri(link));
        }
        #endregion

        private bool IsVisibleLikeButton
        {
            get
            {
                return _isVisibleLikeButton;
            }
            set
            {
                if (_isVisibleLikeButton == value)
                    return;

                _isVisibleLikeButton = value;
                // Both visibilities are notified because the themes button depends on the like
                // button's flag.
                OnPropertyChanged("LikeButtonVisibility");
                OnPropertyChanged("ThemeButtonVisibility");
            }
        }

        public Visibility LikeButtonVisibility
        {
            get { return _isVisibleLikeButton ? Visibility.Visible : Visibility.Collapsed; }
        }

        private bool IsVisibleThemeButton
        {
            get
            {
                return _isVisibleThemeButton;
            }
            set
            {
                if (_isVisibleThemeButton == value)
                    return;

                _isVisibleThemeButton = value;
                // Config stores the inverted flag, which is saved on each change.
                Config.Instance.IsNotVisibleThemeButton = !value;
                Config.Instance.Save();
                OnPropertyChanged("LikeButtonVisibility");
                OnPropertyChanged("ThemeButtonVisibility");
            }
        }

        public Visibility ThemeButtonVisibility
        {
            get
            {
                // The themes button shows only when it is enabled and the like button is hidden;
                // otherwise it is Hidden, so it keeps its layout space, unlike the collapsed like
                // button.
                return _isVisibleThemeButton && !_isVisibleLikeButton ? Visibility.Visible : Visibility.Hidden;
            }
        }

        static public string HelpLink
        {
            get
            {
                string link = Properties.Resources.Help;
                // For audio the whole link is lowercased before the product word is swapped, so
                // the replace matches whatever case the resource uses.
                if (Config.IsAudio)
                    link = link.ToLowerInvariant().Replace("videoconverter", "audioconverter");
                // The English path segment is replaced with the active language; a link without
                // that segment is returned unchanged.
                link = link.Replace("/en/", "/" + Config.Instance.ActiveLanguage + "/");
                return link;
            }
        }
    }
}
