/*
 * Hosts the conversion screen: it builds its view model with a reference to this control and uses
 * that view model as the binding context. Stop and success message forms that are handed in are
 * layered onto MainGrid and remembered. ShowFileListForm takes them off again and puts the one
 * reused file list into panelWork. StartConvert shows that list before handing control to the view
 * model.
 */
using System.Windows;
using System.Windows.Controls;
using Sytemex.Converter.UI.ViewModel;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// Interaction logic for ConvertForm.xaml
    /// </summary>
    public partial class ConvertForm : UserControl
    {
        private Sytemex.Converter.UI.ViewModel.ConvertFormVM _viewModel;

        #region private fields

        private FileListForm _fileListForm;
        private StopConvertMessageForm _stopMessageForm;
        private ConvertSuccessfullMessageForm _successfullMessageForm;

        #endregion

        #region ctor

        public ConvertForm()
        {
            this.InitializeComponent();
            // The view model receives this control, so it can call back into the Show methods
            // below.
            _viewModel = new ConvertFormVM(this);
            this.DataContext = _viewModel;
        }

        #endregion

        #region public methods

        public void StartConvert()
        {
            ShowFileListForm();
            _viewModel.StartConvert();
        }

        public void ShowStopConvertMessage(StopConvertMessageForm stopMessageForm)
        {
            // The reference is kept so that ShowFileListForm can later take this form back off the
            // grid.
            _stopMessageForm = stopMessageForm;
            MainGrid.Children.Add(_stopMessageForm);
        }

        public void ShowConvertSuccessfullMessage(ConvertSuccessfullMessageForm form)
        {
            _successfullMessageForm = form;
            MainGrid.Children.Add(_successfullMessageForm);
        }

        public void ShowFileListForm()
        {
            // Each message form is removed only if it was stored and is still in the grid, so
            // calling this before any message was shown does nothing to the grid.
            if (_stopMessageForm != null && MainGrid.Children.Contains(_stopMessageForm))
                MainGrid.Children.Remove(_stopMessageForm);

            if (_successfullMessageForm != null &&
                MainGrid.Children.Contains(_successfullMessageForm))
                MainGrid.Children.Remove(_successfullMessageForm);

            // The file list is created once and reused each time it is shown.
            if (_fileListForm == null)
                _fileListForm = new FileListForm();

            // A WPF element can have only one parent, so the same list is added only when it is
            // not already in panelWork.
            if (!panelWork.Children.Contains(_fileListForm))
                panelWork.Children.Add(_fileListForm);

        }

        #endregion

    }
}
