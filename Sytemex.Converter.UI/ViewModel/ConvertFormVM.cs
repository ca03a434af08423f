/*
 * View model for the conversion screen: it drives the stop and return buttons, pauses or stops the
 * shared FilesController, and reacts to the end of conversion and to application closing. Stopping
 * pauses work and shows a dialog that calls back into ContinueConvert or ExitFromConvert. A close
 * request during conversion blocks closing, asks the same question, and exits only after the user
 * chooses to stop. When conversion ends, a success dialog offers opening the result folder,
 * returning to the list or exporting.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Linq.Expressions;
using Sytemex.Converter.UI.Model;

namespace Sytemex.Converter.UI.ViewModel
{
  public class ConvertFormVM : ViewModelBase
  {
    private ConvertForm _convertForm;

    /// <summary>
    /// Set when closing triggered the stop dialog; ExitFromConvert then exits the application and
    /// ContinueConvert clears it.
    /// </summary>
    private bool _shouldCloseOnConvertStop;

    private Visibility _buttonStopConvertVisibility = Visibility.Visible;
    private Visibility _buttonReturnToFileListVisibility = Visibility.Hidden;

    public ConvertFormVM(ConvertForm convertForm)
    {
      ShowStopConvertButton();

      _convertForm = convertForm;
      // Subscriptions to these shared objects are never removed here, so they keep this instance
      // reachable.
      FilesController.Instance.EndConverted += Instance_EndConverted;
      AppVM.Instance.OnClosing += Instance_OnClosing;
    }

    private void Instance_OnClosing(object sender, EventArgs e)
    {
      _shouldCloseOnConvertStop = true;
      // Closing is vetoed until the user answers the stop dialog.
      AppVM.Instance.CanClose = false;
      StopConvert();
    }

    /// <summary>
    /// The two buttons are kept mutually exclusive: one is visible, the other hidden.
    /// </summary>
    private void ShowStopConvertButton()
    {
      ButtonStopConvertVisibility = Visibility.Visible;
      ButtonReturnToFileListVisibility = Visibility.Hidden;
    }

    private void ShowReturnToFileListForConvertButton()
    {
      ButtonStopConvertVisibility = Visibility.Hidden;
      ButtonReturnToFileListVisibility = Visibility.Visible;
    }

    #region binding properties
    public System.Windows.Visibility ButtonStopConvertVisibility
    {
      get
      {
        return _buttonStopConvertVisibility;
      }
      set
      {
        // PropertyChanged is raised only when the value actually changes.
        if (_buttonStopConvertVisibility == value) return;
        _buttonStopConvertVisibility = value;
        OnPropertyChanged("ButtonStopConvertVisibility");
      }
    }

    public System.Windows.Visibility ButtonReturnToFileListVisibility
    {
      get
      {
        return _buttonReturnToFileListVisibility;
      }
      set
      {
        if (_buttonReturnToFileListVisibility == value) return;
        _buttonReturnToFileListVisibility = value;
        OnPropertyChanged("ButtonReturnToFileListVisibility");
      }
    }

    public System.Windows.Visibility ButtonExportToItunesVisibility
    {
      get
      {
        // Computed on every read; no change notification is raised for it.
        return AppVM.IsItunesAvailable() ? Visibility.Visible : Visibility.Hidden;
      }
    }

    #endregion binding properties

    #region common commands

    public System.Windows.Input.ICommand StopConvertCommand
    {
      get
      {
        return Commands.GetOrCreateCommand<ICommand>(() => StopConvertCommand
                                                      , StopConvert);
      }
    }
    private void StopConvert()
    {
      // Conversion is paused before the dialog appears; without a form the pause stays and no
      // dialog is shown.
      FilesController.ConvertPause();

      StopConvertMessageForm stopConvertMessageForm =
        new StopConvertMessageForm(this);
      if (_convertForm == null) return;
      _convertForm.ShowStopConvertMessage(stopConvertMessageForm);
    }

    public System.Windows.Input.ICommand ReturnToFileListCommand
    {
      get
      {
        return Commands.GetOrCreateCommand<ICommand>(() => ReturnToFileListCommand
                                                      , ReturnToFileList);
      }
    }


    public System.Windows.Input.ICommand ExportToItunesCommand
    {
      get
      {
        return Commands.GetOrCreateCommand<ICommand>(() => ExportToItunesCommand
                                                      , ExportToItunes);
      }
    }

    private void ReturnToFileList()
    {
      FilesController.Instance.ResetConvert();
      AppVM.Instance.ShowFileListToConvert();
    }
    #endregion common commands

    internal void StartConvert()
    {
      ShowStopConvertButton();
      FilesController.Instance.StartConvert();
    }

    internal void ContinueConvert()
    {
      ShowStopConvertButton();
      _convertForm.ShowFileListForm();
      FilesController.ConvertContinue();

      // Resuming cancels a pending close, so answering continue keeps the application open.
      _shouldCloseOnConvertStop = false;
      AppVM.Instance.CanClose = true;
    }

    internal void ExitFromConvert()
    {
      AppVM.Instance.CanClose = true;
      ShowReturnToFileListForConvertButton();
      _convertForm.ShowFileListForm();
      FilesController.Instance.ConvertStop();
      
      // Exit only follows when the stop was started by a close request.
      if (_shouldCloseOnConvertStop) AppVM.Instance.Exit();
    }

    void Instance_EndConverted(object sender, EventArgs e)
    {
      ConvertCompleted();
    }

    #region convert successfull commands
    private void ConvertCompleted()
    {
      ConvertSuccessfullMessageForm convertSuccessfullMessageForm = new ConvertSuccessfullMessageForm(this);
      // The dialog object is built even when no form is attached, but then not shown.
      if (_convertForm == null) return;
      _convertForm.ShowConvertSuccessfullMessage(convertSuccessfullMessageForm);
    }

    internal void SuccessfullClick()
    {
      ShowReturnToFileListForConvertButton();
      _convertForm.ShowFileListForm();

      FilesController.Instance.OpenResultFolder();
    }

    internal void BackToListClick()
    {
      ShowReturnToFileListForConvertButton();
      _convertForm.ShowFileListForm();

      // Resets the controller and shows the file list view after the local buttons are switched.
      ReturnToFileList(); 
    }

    internal void ExportToItunes()
    {
      ShowReturnToFileListForConvertButton();
      _convertForm.ShowFileListForm();

      FilesController.Instance.ExportResultsToItunes(); 
    }
    #endregion convert successfull commands
  }
}
