using System.Windows;
using System.Windows.Controls;
using Sytemex.Converter.UI.Model;
using Sytemex.Converter.UI.ViewModel;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// Popup of a file list row: chooses the file's subtitle file or resets it.
    /// </summary>
    public partial class SubtitleForm : UserControl
    {
        #region Fields
        private SubtitleVM _viewModel;
        private FileListForm _fileListForm;
        #endregion
        #region Constructors
        public SubtitleForm(FileForConvert fileForConvert, FileListForm fileListForm)
        {
            InitializeComponent();
            _viewModel = new SubtitleVM(fileForConvert);
            _fileListForm = fileListForm;
            DataContext = _viewModel;
        }
        #endregion
        #region Event handlers
        /// <summary>
        /// The file dialog takes the focus, which closes the popup, so it is opened again when a
        /// file was chosen.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SetSubtitleByDialog())
                _fileListForm.ShowSubtitlePopup();
        }
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ResetSubtitle();
        }
        #endregion
    }
}
