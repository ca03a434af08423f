/*
 * View model for one file's subtitle choice. The choice itself is stored on the FileForConvert as
 * FileInfoWithSubtitle; this class derives from it the path text, its color and font style, and
 * whether the browse or the reset button is shown. Picking by dialog or resetting writes through
 * SetFileWithSubtitle, then RefreshData recomputes IsContentSubtitle. That property's setter swaps
 * the two button visibilities and raises change notifications for them.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Sytemex.Converter.UI.Model;
using Sytemex.Converter.UI.Properties;

namespace Sytemex.Converter.UI.ViewModel
{
    public class SubtitleVM : ViewModelBase
    {
        #region privaet fields

        private FileForConvert _fileForConvert;
        private bool _isContentSubtitle;
        /// <summary>
        /// Shared by all instances: the lighter gray is for the prompt text and the darker gray for
        /// a chosen path.
        /// </summary>
        private static SolidColorBrush _foregroundNoSubtitle = new SolidColorBrush(Color.FromArgb(255, 153, 153, 153));
        private static SolidColorBrush _foregroundWithSubtitle = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));

        #endregion
        public SubtitleVM(FileForConvert fileForConvert)
        {
            _fileForConvert = fileForConvert;
            RefreshData();
        }

        private void RefreshData()
        {
            // The flag is derived only from whether the file currently holds a subtitle.
            IsContentSubtitle = _fileForConvert.FileInfoWithSubtitle != null;
            
        }

        /// <summary>
        /// Only one button is visible at a time: reset when a subtitle is set, browse otherwise;
        /// Hidden keeps the space of the other one in the layout.
        /// </summary>
        public bool IsContentSubtitle
        {
            get { return _isContentSubtitle; }
            set
            {
                _isContentSubtitle = value;
                               

                if (_isContentSubtitle)
                {
                    ResetSubtitleFileButtonVisibility = Visibility.Visible;
                    BrowseSubtitleFileButtonVisibility = Visibility.Hidden;
                }
                else
                {
                    ResetSubtitleFileButtonVisibility = Visibility.Hidden;
                    BrowseSubtitleFileButtonVisibility = Visibility.Visible;
                }

                OnPropertyChanged("ResetSubtitleFileButtonVisibility");
                OnPropertyChanged("BrowseSubtitleFileButtonVisibility");
            }
        }

        /// <summary>
        /// These properties raise no notifications themselves; the IsContentSubtitle setter raises
        /// them after changing both.
        /// </summary>
        public Visibility ResetSubtitleFileButtonVisibility { get; set; }

        public Visibility BrowseSubtitleFileButtonVisibility { get; set; }

        /// <summary>
        /// Path of the file's subtitle file, or the "select file" prompt when it has none.
        /// </summary>
        public string PathToFileWithSubtitle
        {
            get
            {
                if (_fileForConvert.FileInfoWithSubtitle != null)
                    return _fileForConvert.FileInfoWithSubtitle.FullName;
                return Resources.FormSubtitleSelectFileText;
            }
            set
            {
                // ColorPath and FontPathStyle are computed from this property, so they are
                // notified along with it.
                SetFileWithSubtitle(value);
                OnPropertyChanged("PathToFileWithSubtitle");
                OnPropertyChanged("ColorPath");
                OnPropertyChanged("FontPathStyle");
            }
        }

        public SolidColorBrush ColorPath
        {
            get 
            {
                // The color follows the displayed text: anything other than the prompt is styled
                // as a chosen path.
                if (PathToFileWithSubtitle != Resources.FormSubtitleSelectFileText)
                {
                    return _foregroundWithSubtitle; //gray 
                }

                return _foregroundNoSubtitle;
            }
        }

        public string FontPathStyle
        {
            get
            {
                // Same test as ColorPath: the prompt is shown in italics and a path in normal
                // style.
                if (PathToFileWithSubtitle != Resources.FormSubtitleSelectFileText)
                {
                    return "Normal";
                }
                return "Italic";
            }
        }

        /// <summary>
        /// An empty, null or missing path yields no file; the result is stored on the file.
        /// </summary>
        private void SetFileWithSubtitle(String value)
        {
            FileInfo subtitleFile = null;

            if (!String.IsNullOrEmpty(value))
            {
                subtitleFile = new FileInfo(value);
                // A path that does not exist clears any earlier subtitle instead of keeping it.
                if (!subtitleFile.Exists)
                    subtitleFile = null;
            }

            _fileForConvert.FileInfoWithSubtitle = subtitleFile;
            OnPropertyChanged("PathToFileWithSubtitle");
        }

        /// <summary>
        /// Returns false only when the dialog gives no file, and then leaves the subtitle as it
        /// was. Otherwise it returns true, even if the file turned out missing and the subtitle was
        /// cleared.
        /// </summary>
        internal bool SetSubtitleByDialog()
        { 
            var file = GetFileByDialog();

            if(String.IsNullOrEmpty(file))
                return false;

        
            SetFileWithSubtitle(file);
       

            RefreshData();
            return true;
        }

        private static String GetFileByDialog()
        {
            using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                openFileDialog.Multiselect = false;
                System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();
                // Only OK or Yes is taken as a choice; anything else gives an empty string, which
                // the caller treats as cancel.
                if (result != System.Windows.Forms.DialogResult.OK && result != System.Windows.Forms.DialogResult.Yes) return string.Empty;
                return openFileDialog.FileName;
            }
        }

        internal void ResetSubtitle()
        {
            // Setting null clears the subtitle through SetFileWithSubtitle, and RefreshData then
            // shows the browse button again.
            PathToFileWithSubtitle = null;
            RefreshData();
        }
    }
}
