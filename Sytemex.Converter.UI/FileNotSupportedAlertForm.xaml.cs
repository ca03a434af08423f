/*
 * Code-behind for the alert that lists dropped files which can't be converted. It creates its own
 * VMFileNotSupportedAlert as DataContext and passes SetFiles and Shown on to it, so the bindings
 * show what the view model holds.
 */
using System.Windows.Controls;
using Sytemex.Converter.UI.ViewModel;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// Names, one after the other, the dropped files that can't be converted.
    /// </summary>
    public partial class FileNotSupportedAlertForm : UserControl
    {
        #region Fields
        private VMFileNotSupportedAlert _viewModel;
        #endregion
        #region Constructors
        public FileNotSupportedAlertForm()
        {
            InitializeComponent();
            // Each form creates and owns its view model, and callers reach it only through
            // SetFiles and Shown.
            _viewModel = new VMFileNotSupportedAlert();
            DataContext = _viewModel;
        }
        #endregion
        #region Internal methods
        internal void SetFiles(string[] files)
        {
            _viewModel.SetFiles(files);
        }

        internal void Shown()
        {
            _viewModel.Shown();
        }
        #endregion
    }
}
