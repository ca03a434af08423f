/*
 * Code-behind for the step where the user reviews conversion settings and starts the conversion.
 * The constructor binds a new view model and places the parameters work form into the panel; Shown
 * copies the renderer's join setting into the view model and refreshes the selected device item.
 * The start button writes the setting back to the renderer, asks for an output folder and, once
 * one is picked, moves the application to the conversion form.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Sytemex.Converter.UI.ViewModel;
using Sytemex.Converter.UI.Model;
using System.Windows.Forms;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// Represent user control to set all parameters for convert.
    /// </summary>
    public partial class SetConvertParametersForm : System.Windows.Controls.UserControl
    {
        #region Fields
        private SetConvertParametersFormVM _viewModel;
        private ConvertParametersWorkForm _convertParametersWorkForm;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SetConvertParametersForm"/> class.
        /// </summary>
        public SetConvertParametersForm()
        {

            // Required to initialize variables
            InitializeComponent();
            // The view model is the DataContext, so the XAML bindings read and write its
            // properties, including ShouldSplitFiles.
            _viewModel = new SetConvertParametersFormVM();
            DataContext = _viewModel;
            _convertParametersWorkForm = new ConvertParametersWorkForm();
            panelWork.Children.Add(_convertParametersWorkForm);
        }
        #endregion
        #region Event Handlers
        private void btnStartConvert_Click(object sender, RoutedEventArgs e)
        {
            // Youtube output never uses this option: it is switched off before being copied to the
            // renderer.
            if (DeviceManager.Instance.IsSelectedDeviceYoutube && _viewModel.ShouldSplitFiles)
                _viewModel.ShouldSplitFiles = false;
            // The value is stored before the folder dialog opens, so it stays changed even if the
            // user cancels the dialog.
            VideoRenderer.Instance.IsNeedJoinFiles = _viewModel.ShouldSplitFiles;
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                // Only an OK result sets the output folder and moves on; on cancel the form stays
                // open with its settings kept.
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    VideoRenderer.Instance.OutputDirectory = folderBrowserDialog.SelectedPath;
                    AppVM.Instance.SetConvertForm();
                }
            }
        }
        #endregion
        #region Shown
        internal void Shown()
        {
            // Rereading the renderer's value each time the form is shown keeps the control in step
            // with changes made elsewhere.
            _viewModel.ShouldSplitFiles = VideoRenderer.Instance.IsNeedJoinFiles;
            if (DeviceManager.Instance.SelectedDeviceItem != null)
            {
                // Initialize reloads the item's settings before the expander of its parent device
                // refreshes the data it shows.
                DeviceManager.Instance.SelectedDeviceItem.Initialize();
                DeviceManager.Instance.SelectedDeviceItem.ParentDevice.Expander.RefreshExpanderData();
            }
        }
        #endregion
    }
}
