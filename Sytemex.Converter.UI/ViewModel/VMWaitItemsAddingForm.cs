/*
 * Drives the wait form shown while files are added, from FilesInput's static OnProcessedFile
 * event. A start event records the total and shows the form. Each file event advances the index
 * and shows that file's name. A finish event zeroes the counters and removes the form.
 * AppVM.DoEvents is called after each of these steps. Stopping only sets FilesInput's static Stop
 * flag.
 */
using System;
using System.Windows.Input;
using System.Globalization;

namespace Sytemex.Converter.UI.ViewModel
{
    public class VMWaitItemsAddingForm : ViewModelBase
    {
        private string _processingFileName;
        private readonly string _processedText = Properties.Resources.WaitItemsAddingFormCurrentProcessingText;

        private int _countFiles = 0;
        private int _currentIndex = 0;

        public VMWaitItemsAddingForm()
            : base()
        {
            // A static event: each instance adds its own handler, and none is removed here.
            Model.FilesInput.OnProcessedFile += new EventHandler<Model.AddingFilesEventArgs>(FilesInput_OnProcessedFile);
        }

        public string ProcessedText
        {
            get
            {
                // The resource text gets the current index as {0} and the total as {1}; after the
                // third of ten files those are 3 and 10.
                return string.Format(CultureInfo.InvariantCulture, _processedText, _currentIndex, _countFiles);
            }
        }

        public string ProcessingFileName
        {
            get { return _processingFileName; }
            set
            {
                _processingFileName = value;
                OnPropertyChanged("ProcessingFileName");
            }
        }

        public ICommand StopAddingCommand
        {
            get
            {
                return Commands.GetOrCreateCommand(() => StopAddingCommand, () =>
                {
                    StopAdding();
                });
            }
        }

        private void StopAdding()
        {
            // Only the shared flag changes here; the adding itself is not touched.
            Model.FilesInput.Stop = true;
        }

        private void Clear()
        {
            // Zeroing both counters here means the next batch starts its index from zero.
            _countFiles = 0;
            _currentIndex = 0;
            ProcessingFileName = "";
            OnPropertyChanged("ProcessedText");
            OnPropertyChanged("ProcessingFileName");
        }

        private void FilesInput_OnProcessedFile(object sender, Model.AddingFilesEventArgs e)
        {
            // Event's argument type is StartedAddingFilesEventArgs
            Model.StartedAddingFilesEventArgs startedAddingFiles = e as Model.StartedAddingFilesEventArgs;
            if (startedAddingFiles != null)
            {
                // The index is not reset on start; it is zero from construction or from Clear at
                // the last finish.
                _countFiles = startedAddingFiles.Count;
                AppVM.Instance.SetWaitForm();
                AppVM.DoEvents();
                return;
            }

            // Event's argument type is FinishedAddingFilesEventArgs
            if (e is Model.FinishedAddingFilesEventArgs)
            {
                Clear();
                AppVM.Instance.RemoveWaitForm();
                AppVM.DoEvents();
                return;
            }

            // Event's argument type is AddingCurrentFileEventArgs
            Model.AddingCurrentFileEventArgs addingCurrentFile = e as Model.AddingCurrentFileEventArgs;
            // Other argument types, or a file event with no file, are ignored. Each accepted event
            // adds one, so the index counts reported files.
            if (addingCurrentFile != null && addingCurrentFile.File != null)
            {
                _currentIndex++;
                ProcessingFileName = addingCurrentFile.File.FileInfo.Name;
                // ProcessedText is computed, so its change is raised by hand once the index moves.
                OnPropertyChanged("ProcessedText");
                AppVM.DoEvents();
            }
        }
    }
}
