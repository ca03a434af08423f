using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytemex.Converter.UI.Model;
using Sytemex.Converter.UI.Utils;
using Sytemex.Converter.UI.ViewModel;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// First screen: files are added by the dialog or dropped on it, then the file list is shown.
    /// </summary>
    public partial class StartForm : UserControl
    {
        #region Fields
        private MainWindow _mainWindow;
        private String[] _droppedFiles;
        #endregion
        #region Constructors
        public StartForm(MainWindow mainWindow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
            AppVM.Instance.OnAlertClosed += Instance_OnAlertClosed;
        }
        #endregion
        #region Event handlers
        private void btnAddFiles_Click(object sender, RoutedEventArgs e)
        {
            FilesController.AddFilesByDialog(true);
            ShowFileList();
        }

        /// <summary>
        /// Files that can't be converted are named in the alert first; the others are added when
        /// it closes.
        /// </summary>
        private void StartForm_Drop(object sender, DragEventArgs e)
        {
            String[] droppedFiles = Helpers.GetMultipleFilenameByDragEvent(e);
            _droppedFiles = Helpers.BuildFileListFromDrop(droppedFiles);
            AppVM.Instance.ShowFileAlertForm(droppedFiles.Except(_droppedFiles).ToArray());
        }

        private void Instance_OnAlertClosed(object sender, EventArgs e)
        {
            if (_droppedFiles != null && _droppedFiles.Length > 0)
            {
                FilesController.AddFiles(true, _droppedFiles);
                ShowFileList();
            }
            _droppedFiles = new String[0];
        }
        #endregion
        #region Private methods
        /// <summary>
        /// The start screen stays when no file was added.
        /// </summary>
        private void ShowFileList()
        {
            if (FilesController.Instance.GetCountFiles() > 0)
                _mainWindow.SetWorkForm();
        }
        #endregion
    }
}
