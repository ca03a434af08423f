/*
 * Two-step work area: FilePanel holds either the file list or the parameters form, never both, and
 * each form is created once and reused. _isShowFileListForm records which one is shown, and the
 * add button doubles as a back button. On the parameters step it returns to the list and restores
 * its label; on the list step it opens the file dialog and adds to the current files. The
 * next-step button switches to the parameters form and relabels the add button as Back, and Reset
 * returns to the list.
 */
using System.Windows;
using System.Windows.Controls;
using Sytemex.Converter.UI.Model;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// Interaction logic for WorkForm.xaml
    /// </summary>
    public partial class WorkForm : UserControl
    {
        #region Private fields

        private FileListForm _fileListForm;
        private SetConvertParametersForm _setConverterParametersForm;
        /// <summary>
        /// True while the file list is shown; ButtonAddFile_Click uses it to choose between going
        /// back and adding files.
        /// </summary>
        private bool _isShowFileListForm;

        #endregion

        #region ctor

        public WorkForm()
        {
            InitializeComponent();
            ShowFileListForm();
        }

        #endregion

        #region public methods

        internal void Reset()
        {
            ShowFileListForm();
            BackAddMoreText.Text = Properties.Resources.ButtonAddFilesMore;
        }

        #endregion

        #region private methods

        private void ShowConverterParametersForm()
        {
            // Clearing first keeps the panel to a single form and detaches the reused one, so it
            // can be added again without already having a parent.
            FilePanel.Children.Clear();

            if (_setConverterParametersForm == null)
                _setConverterParametersForm = new SetConvertParametersForm();

            FilePanel.Children.Add(_setConverterParametersForm);
            _isShowFileListForm = false;
            // The next-step button stays disabled on this step until ShowFileListForm enables it
            // again.
            btnNextStep.IsEnabled = false;
            // Called on every display, after the form is in the panel.
            _setConverterParametersForm.Shown();
        }

        private void ShowFileListForm()
        {
            FilePanel.Children.Clear();

            if (_fileListForm == null)
                _fileListForm = new FileListForm();

            // The margin is reset each time the list is shown.
            _fileListForm.Margin = new Thickness(0d);
            FilePanel.Children.Add(_fileListForm);
            _isShowFileListForm = true;
            btnNextStep.IsEnabled = true;
            _fileListForm.Focus();
        }
        
        #endregion

        #region Event Handlers

        private void ButtonAddFile_Click(object sender, RoutedEventArgs e)
        {
            if (!_isShowFileListForm)
            {
                ShowFileListForm();
                BackAddMoreText.Text = Properties.Resources.ButtonAddFilesMore;
            }
            else
            {
                // False means the chosen files are added to the current list rather than replacing
                // it.
                bool isReplacePrevious = false;
                FilesController.AddFilesByDialog(isReplacePrevious);

                // This only enables the button when files exist; it never disables it here.
                if (FilesController.Instance.FileForConvertCollection.Count > 0)
                    btnNextStep.IsEnabled = true;
            }
        }

        private void ButtonNextStep_Click(object sender, RoutedEventArgs e)
        {
            BackAddMoreText.Text = Properties.Resources.Back;
            ShowConverterParametersForm();
        }

        #endregion

        internal void RefreshFocus()
        {
            // An empty panel has nothing to focus.
            if(FilePanel.Children.Count == 0) return;

            var index = FilePanel.Children.Count;
            // Because the panel holds a single form, its last child is the form on screen, and
            // focus is given only when that form is the file list.
            var element = FilePanel.Children[index - 1];
            var formFileList = element as FileListForm;
            if (formFileList != null)
            {
                formFileList.Focus();
            }
        }
    }
}
