/*
 * View model for the alert that lists files that can't be converted, one at a time. SetFiles loads
 * the list and starts at the first file; OK moves to the next file and closes the alert after the
 * last one, while OK All closes it at once. The OK All button and its column show only when there
 * is more than one file.
 */
using System;
using System.Windows.Input;
using Sytemex.Converter.UI.Properties;
using System.Windows;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.ViewModel
{
    public class VMFileNotSupportedAlert : ViewModelBase
    {
        private string[] _files;
        private int _currentIndex = 0;

        public VMFileNotSupportedAlert()
        {
        }
        public string TextFileNotSupported
        {
            get
            {
                return Resources.FileNotSupportedAlertFormFileNotSupportedText;
            }
        }

        public string ProcessingFileName
        {
            get
            {
                try
                {
                    if (_files == null || _files.Length == 0) return "";
                    // Only the part after the last backslash is shown: "C:\Video\clip.mkv" gives
                    // "clip.mkv", and a name with no backslash is shown whole.
                    return _files[_currentIndex].Substring(_files[_currentIndex].LastIndexOf('\\') + 1);
                }
                catch (Exception e)
                {
                    Logger.Instance.WriteError("VMFileNotSupportedAlert.ProcessingFileName.Get()", "Error", e);
                    return "";
                }
            }
        }

        /// <summary>
        /// With zero or one file, OK All would act like OK, so it is collapsed.
        /// </summary>
        public Visibility OkAllVisibility
        {
            get
            {
                return _files == null || _files.Length <= 1
                           ? Visibility.Collapsed
                           : Visibility.Visible;
            }
        }
        public double SecondColumnWidth
        {
            get
            {
                if (OkAllVisibility != Visibility.Visible)
                {
                    return 0;
                }
                return 200;
            }
        }
        public ICommand OKCommand
        {
            get
            {
                return Commands.GetOrCreateCommand(() => OKCommand, () => Close());
            }
        }
        public ICommand OKAllCommand
        {
            get
            {
                return Commands.GetOrCreateCommand(() => OKAllCommand, () => CloseAll());
            }
        }

        /// <summary>
        /// The index moves first, so with three files the third OK sees index 3 and closes the
        /// alert.
        /// </summary>
        private void Close()
        {
            _currentIndex++;
            if (_files != null && _files.Length > _currentIndex)
                OnPropertyChanged("ProcessingFileName");
            else CloseAll();
        }

        private void CloseAll()
        {
            AppVM.Instance.CloseFileAlertForm();
        }

        /// <summary>
        /// Each load starts again at the first file and refreshes all three bound values, because
        /// the button's visibility and the column width depend on the number of files.
        /// </summary>
        internal void SetFiles(string[] files)
        {
            _files = files;
            _currentIndex = 0;
            OnPropertyChanged("ProcessingFileName");
            OnPropertyChanged("OkAllVisibility");
            OnPropertyChanged("SecondColumnWidth");
        }

        /// <summary>
        /// A null or empty list closes the alert as soon as it is shown, so nothing empty is ever
        /// displayed.
        /// </summary>
        internal void Shown()
        {
            if (_files == null || _files.Length == 0) CloseAll();
        }
    }
}
