/*
 * Hosts the application's single window and swaps full-size forms (start, work, convert) inside
 * WorkPanel, while overlays such as options, the wait form, the language-change prompt and the
 * unsupported-file alert are stacked on top of whichever form is current. Forms are created once
 * and reused, and SetForm removes the other main forms before adding the chosen one. The window
 * also handles its own moving, bottom-edge resizing and routed window commands. Once loaded, it
 * checks for updates on a pool thread and listens for a skin-change window message.
 */
namespace Sytemex.Converter.UI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Diagnostics;
	using System.Threading;

	using System.Windows;
	using System.Windows.Automation;
	using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
	using System.Windows.Input;
    using System.Windows.Interop;
	
	using Model;

	using Sytemex.Converter.UI.ViewModel;
	using Sytemex.Converter.UI.Utils;
    
    /// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow
    {
		#region Private data

		/// <summary>
		/// Gets this window in its constructor and serves as DataContext; sizing, the maximize
		/// button and form-mode state go through it.
		/// </summary>
		MainWindowVM _mainWindowVM;

		/// <summary>
		/// Built on first use by the matching Set...Form method and then reused, so a form keeps
		/// its state between switches.
		/// </summary>
		StartForm _startForm;
		WorkForm _workForm;
		ConvertForm _convertForm;

        /// <summary>
        /// Unlike the main forms, the wait and language-change forms are built in the constructor,
        /// so their add and remove helpers never see null.
        /// </summary>
        WaitItemsAddingForm _waitForm;
        LanguageChangeConfirmationForm _languageChangedForm;
        FileNotSupportedAlertForm _notSupportedAlertForm;


        OptionsForm _optionsForm;
        #endregion

        internal readonly int DeltaShadow = 15;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
			_mainWindowVM = new MainWindowVM(this);

            // Set before InitializeComponent so bindings in the XAML resolve against the view
            // model as soon as they are created.
            DataContext = _mainWindowVM;

			InitializeComponent();

			AppVM.Instance.SetMainWindow(this);


            _waitForm = new WaitItemsAddingForm();
            _languageChangedForm = new LanguageChangeConfirmationForm(this);
            
            // Runs after InitializeComponent so Height and Width already hold the values from the
            // XAML.
            SetFormCentered();
            btnReverseSizeWindow.MouseEnter += SizeWindowButton_MouseEnter;
            btnReverseSizeWindow.MouseLeave += SizeWindowButton_MouseLeave;

            Activated += MainWindow_Activated;

            SizeRectangle.MouseLeftButtonDown += SizeRectangle_MouseLeftButtonDown;
            SizeRectangle.MouseLeftButtonUp += SizeRectangle_MouseLeftButtonUp;
            SizeRectangle.MouseMove += SizeRectangle_MouseMove;
            SizeRectangle.MouseEnter += SizeRectangle_MouseEnter;
            SizeRectangle.MouseLeave += SizeRectangle_MouseLeave;
			
            // Must come last: it needs WorkPanel and the view model, both ready only at this
            // point.
            SetStartForm();

			Logger.Instance.WriteInfo("MainWindow.ctor()", "Main window initialized.");
        }

        /// <summary>
        /// Centers on the primary screen's working area. For example, a 1040-high area and a
        /// 600-high window give Top = 220.
        /// </summary>
        private void SetFormCentered()
        {
            int screenHeight = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            int screenWidth = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;

            Top = (screenHeight - Height) / 2;
            Left = (screenWidth - Width) / 2;
        }

        /// <summary>
        /// Runs on the UI thread, marshalled there by CheckUpdates. It shows the modal update
        /// dialog and, if the user accepts, downloads, then exits through the close command and
        /// starts the downloaded file. A failed download is logged and nothing else happens.
        /// </summary>
        private void DownloadNewVersion()
        {            
            WebManager web = AppVM.Instance.Web;

            if (ShowUpdateDialog(web.NewExeVersion.ToString(), this))
            {
                if (!web.DownloadNewVersion())
                {
                    Logger.Instance.WriteError("Update", "Couldn't download new version.", web.LastException);
                    return;
                }

                Close_Executed(null, null);

                Process.Start(web.DownloadLocation);
            }
        }

        private void MainWindow_Activated(object sender, EventArgs e)
        {
            RefreshFocus();
        }

		#region Sizing

		/// <summary>
		/// Resize state: set on mouse-down over SizeRectangle and cleared on mouse-up.
		/// </summary>
		private bool _isResizing = false;
		/// <summary>
		/// Offset between the window's height and the pointer's Y at mouse-down, so the bottom edge
		/// keeps its distance from the pointer while dragging.
		/// </summary>
		private double _deltaY = 0;

		/// <summary>
		/// Height follows the pointer but never drops below MinHeight. For example, with Height 600
		/// and a press at Y 590 the offset is 10; moving to Y 700 gives 710, and moving to Y 100
		/// gives 110, which is raised to MinHeight if that is larger.
		/// </summary>
		private void SizeRectangle_MouseMove(object sender, MouseEventArgs e)
		{
			if (_isResizing)
			{				
				// Capturing keeps move and button-up events flowing to the rectangle even after
				// the pointer leaves it during a fast drag.
				SizeRectangle.CaptureMouse();
				double y = e.GetPosition(this).Y;
				double newHeight = y + _deltaY;

				if (newHeight >= _mainWindowVM.MinHeight)
				{
					_mainWindowVM.WindowHeight = newHeight;
				}
				else
				{
					_mainWindowVM.WindowHeight = _mainWindowVM.MinHeight;
				}
			}
		}

		private void SizeRectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			_isResizing = false;
			SizeRectangle.ReleaseMouseCapture();
			_deltaY = 0;
		}

		/// <summary>
		/// The new height is set through the view model rather than directly, presumably bound to
		/// the window's Height.
		/// </summary>
		private void SizeRectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_isResizing = true;
            double y = e.GetPosition(this).Y;
			_deltaY = Height - y;
		}

        /// <summary>
        /// Hovering the sizing strip drives the same shadow state and check state as hovering the
        /// size button itself.
        /// </summary>
        private void SizeRectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            _mainWindowVM.SizeWindowButtonMouseLeave();
            btnReverseSizeWindow.IsChecked = false;            
        }

        private void SizeRectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            _mainWindowVM.SizeWindowButtonMouseEnter();
            btnReverseSizeWindow.IsChecked = true;            
        }

		#endregion

		/// <summary>
		/// Clicking the image named in the check does nothing here, and no drag starts. While the
		/// size-button shadow is showing, the click is left unhandled so the sizing controls get
		/// it. Otherwise a click anywhere on the window drags it.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);

            if (e != null && e.OriginalSource is Image && ((Image)e.OriginalSource).Name == "ImgLikeFacebook")
            {
                e.Handled = true;
            }
            else if (_mainWindowVM.SizeWindowButtonShadowVisibility != Visibility.Visible)
            {
                try
                {
                    // DragMove throws when the left button is no longer pressed, so the failure is
                    // logged instead of propagated.
                    DragMove();
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteError("MainWindow::OnMouseLeftButtonDown", "Drag move exception", ex);
                }
            }
            else
            {
                if (e != null)
                    e.Handled = false;
            }
		}

        /// <summary>
        /// Exceptions while switching are logged and swallowed, so a failed switch leaves WorkPanel
        /// as it was.
        /// </summary>
        internal void SetStartForm()
        {
            try
            {
                if (_startForm == null)
                {
                    _startForm = new StartForm(this);
                    _startForm.Margin = new Thickness(0);
                }

                SetForm(_startForm);
                _mainWindowVM.SetStartForm();
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteError("MainWindow.SetStartForm()", "Error while setting start form", ex);
            }
        }

        private void SizeWindowButton_MouseLeave(object sender, MouseEventArgs e)
        {
            _mainWindowVM.SizeWindowButtonMouseLeave();
        }

        private void SizeWindowButton_MouseEnter(object sender, MouseEventArgs e)
        {
            _mainWindowVM.SizeWindowButtonMouseEnter();
        }


        private void LinkToSite_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Accepts either a string, turned into a Uri (an invalid string makes the Uri
            // constructor throw), or a Uri; any other parameter passes null.
            MainWindowVM.LincToSiteEcecuted(e.Parameter is string ? new Uri((string)e.Parameter) : e.Parameter as Uri);
            e.Handled = true;
        }

        /// <summary>
        /// Reset runs after the form is in WorkPanel, so the form starts clean each time it is
        /// shown.
        /// </summary>
        internal void SetWorkForm()
        {
            try
            {
                if (_workForm == null)
                {
                    _workForm = new WorkForm();
                    _workForm.Margin = new Thickness(0);
                }

                SetForm(_workForm);
                _workForm.Reset();
                _mainWindowVM.SetWorkOrConvertForm();
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteError("MainWindow.SetWorkForm()", "Error while setting work form", ex);
            }
        }

        private void Minimize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Maximize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _mainWindowVM.BtnMaximazeExecute();
        }

        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppVM.Instance.Exit();
        }

        /// <summary>
        /// Opens options dialog
        /// </summary>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            // The settings button toggles the options overlay: a second click removes it.
            if (_optionsForm == null)
                _optionsForm = new OptionsForm(this);

            if (WorkPanel.Children.Contains(_optionsForm))
                CloseOptionForm();
            else
                WorkPanel.Children.Add(_optionsForm);
        }

        /// <summary>
        /// Closing options also unchecks the settings button and may raise the language-change
        /// prompt.
        /// </summary>
        internal void CloseOptionForm()
        {
            if (WorkPanel.Children.Contains(_optionsForm))
            {
                WorkPanel.Children.Remove(_optionsForm);
                btnSetting.IsChecked = false;

                ShowLanguageChangedForm();
            }
        }

        /// <summary>
        /// Consumes Config.HasChanged, so the prompt appears once per change and is never added
        /// twice.
        /// </summary>
        internal void ShowLanguageChangedForm()
        {
            if (Config.Instance.HasChanged)
            {
                if (!WorkPanel.Children.Contains(_languageChangedForm))
                    WorkPanel.Children.Add(_languageChangedForm);
                Config.Instance.HasChanged = false;
            }
        }

        internal void CloseLanguageChangeConfirmationForm()
        {
            if (WorkPanel.Children.Contains(_languageChangedForm))
            {
                WorkPanel.Children.Remove(_languageChangedForm);
                btnSetting.IsChecked = false;
            }
        }

        /// <summary>
        /// Both helpers are idempotent: adding or removing an overlay that is already in that state
        /// does nothing.
        /// </summary>
        internal void SetWaitForm()
        {
            if (!WorkPanel.Children.Contains(_waitForm))
                WorkPanel.Children.Add(_waitForm);
        }

        internal void RemoveWaitForm()
        {

           
            if (WorkPanel.Children.Contains(_waitForm))
                WorkPanel.Children.Remove(_waitForm);
        }

        /// <summary>
        /// StartConvert is called only after the form is attached and the view model is switched to
        /// work/convert mode.
        /// </summary>
        internal void SetConvertForm()
        {
            try
            {
                if (_convertForm == null)
                {
                    _convertForm = new ConvertForm();
                    _convertForm.Margin = new Thickness(0);
                }

                SetForm(_convertForm);
                _mainWindowVM.SetWorkOrConvertForm();
                _convertForm.StartConvert();
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteError("MainWindow.SetConvertForm()", "Error while setting conversion form", ex);
            }
        }

        /// <summary>
        /// Overlays (options, language prompt, file alert) are not removed here, so they stay on
        /// top across form switches. The wait form is removed unless it is the form being set.
        /// </summary>
        private void SetForm(UserControl form)
        {
            if (!(form is WorkForm) && WorkPanel.Children.Contains(_workForm))
                WorkPanel.Children.Remove(_workForm);

            if (!(form is StartForm) && WorkPanel.Children.Contains(_startForm))
                WorkPanel.Children.Remove(_startForm);

            if (!(form is ConvertForm) && WorkPanel.Children.Contains(_convertForm))
                WorkPanel.Children.Remove(_convertForm);

            if (!(form is WaitItemsAddingForm) && WorkPanel.Children.Contains(_waitForm))
                WorkPanel.Children.Remove(_waitForm);

            WorkPanel.Children.Add(form);
        }

		/// <summary>
		/// Runs on a thread-pool thread. Only a YourVersionIsOld result leads further, and it is
		/// dispatched to the UI thread because the update dialog must be shown there.
		/// </summary>
		private void CheckUpdates(bool force)
		{
            WebManager web = AppVM.Instance.Web;
            
			UpdateCheckStatus status = web.CheckUpdates(force);

			Logger.Instance.WriteInfo("MainWindow.CheckUpdates() update status = " + status);

			if (status == UpdateCheckStatus.YourVersionIsOld)
				Application.Current.Dispatcher.Invoke(new Action(() => DownloadNewVersion()));
		}

		/// <summary>
		/// While the dialog is open, the owner's title is replaced with the dialog's title and
		/// restored afterwards. A null ShowDialog result counts as declined.
		/// </summary>
		public static bool ShowUpdateDialog(string version, Window owner)
		{
			UpdateWindow updateWindow = new UpdateWindow();
			updateWindow.Version = version;
			updateWindow.Owner = owner;

			string prevTitle = "";
            
			if (owner != null)
			{
				prevTitle = owner.Title;
				owner.Title = updateWindow.Title;
			}

			bool res = updateWindow.ShowDialog() ?? false;

			if (owner != null)
				owner.Title = prevTitle;

			return res;
		}

        /// <summary>
        /// Shows main window
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {           
            try
            {
                // Update checking is queued to the pool so a slow network call cannot block the
                // first paint.
                this.Show();

                if (Config.Instance.CheckUpdates)
                    ThreadPool.QueueUserWorkItem((state) => CheckUpdates(false));

                // The hook needs the native handle, which exists only once the window has been
                // shown.
                HwndSource hWndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                if (hWndSource != null)
                    hWndSource.AddHook(WndProc);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteError("Window_Loaded", "Error while showing main window: ", ex);
                Close();
            }
        }

        /// <summary>
        /// Handles only the skin-change message and marks it handled. Every message returns zero,
        /// and other messages keep their default processing.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == AppVM.ChangeSkinMessageId)
            {
                AppVM.OnChangeSkin();
                handled = true;
            }

            return IntPtr.Zero;
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            _mainWindowVM.ButtonLikeMouseEnter();
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            _mainWindowVM.ButtonLikeMouseLeave();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mainWindowVM.ButtonLikeMouseLeftButtonDown();
        }

        /// <summary>
        /// Only the topmost child of WorkPanel is considered. With [WorkForm, OptionsForm] the last
        /// child is the options overlay, so no focus refresh happens.
        /// </summary>
        internal void RefreshFocus()
        {
            if (WorkPanel.Children.Count == 0)
                return;

            int lastIndex = WorkPanel.Children.Count;

            WorkForm workForm = WorkPanel.Children[lastIndex-1] as WorkForm;
            if (workForm != null)
                workForm.RefreshFocus();
        }

        internal void CloseFileAlertForm()
        {
            if (WorkPanel.Children.Contains(_notSupportedAlertForm))
                WorkPanel.Children.Remove(_notSupportedAlertForm);
        }

        /// <summary>
        /// The file list is replaced on every call, but Shown runs only when the alert is first
        /// added, not when it is already visible.
        /// </summary>
        internal void ShowFileAlertForm(string[] files)
        {
            if (_notSupportedAlertForm == null)
                _notSupportedAlertForm = new FileNotSupportedAlertForm();

            _notSupportedAlertForm.SetFiles(files);

            if (!WorkPanel.Children.Contains(_notSupportedAlertForm))
            {
                WorkPanel.Children.Add(_notSupportedAlertForm);
                _notSupportedAlertForm.Shown();
            }
        }

        private void BtnGetTheme_Click(object sender, RoutedEventArgs e)
        {
           
            _mainWindowVM.GetThemeClick();
        }
    }

    /// <summary>
    /// Routed commands the window binds to its handlers. Each has localized display text from
    /// resources and a fixed name.
    /// </summary>
    public static class WindowCommands
	{
		private static readonly RoutedUICommand _close = new RoutedUICommand(Properties.Resources.Close, "Close", typeof(WindowCommands));

		public static RoutedUICommand Close
		{
			get { return _close; }
		}

		private static readonly RoutedUICommand _minimize = new RoutedUICommand(Properties.Resources.Minimize, "Minimize", typeof(WindowCommands));

		public static RoutedUICommand Minimize
		{
			get { return _minimize; }
		}

		private static readonly RoutedUICommand _maximize = new RoutedUICommand(Properties.Resources.Maximize, "Maximize", typeof(WindowCommands));

		public static RoutedUICommand Maximize
		{
			get { return _maximize; }
		}

		private static readonly RoutedUICommand _openSettings = new RoutedUICommand(Properties.Resources.Settings, "OpenSettings", typeof(WindowCommands));

		public static RoutedUICommand OpenSettings
		{
			get { return _openSettings; }
		}

		private static readonly RoutedUICommand _linkToSite = new RoutedUICommand(Properties.Resources.LinkToSite, "LinkToSite", typeof(WindowCommands));

		public static RoutedUICommand LinkToSite
		{
			get { return _linkToSite; }
		}
	}
}
