using System;
using System.Collections.Generic;
using System.IO;
using Sytemex.Converter.UI.Utils;
using Sytemex.Converter.UI.ViewModel;
using Microsoft.Win32;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Provides work with user input data
    /// </summary>
    public static class FilesInput
    {
        /// <summary>
        /// Raise when starts adding files, when adding files and finished adding
        /// </summary>
        public static event EventHandler<AddingFilesEventArgs> OnProcessedFile;
        /// <summary>
        /// User can stop adding files. Check this flag
        /// </summary>
        public static bool Stop { get; set; }
        #region Add files
        /// <summary>
        /// Start adding files
        /// </summary>
        internal static void AddFilesByDialog()
        {
            // Any exception from the dialog or from adding is logged here and not rethrown, so the
            // caller never sees a failure.
            try
            {
                // A cancelled dialog yields an empty array, so the started and finished
                // notifications still fire with zero files.
                string[] files = GetSelectedFilesByDialog();
                AddFiles(files);
            }
            catch (Exception e)
            {
                Logger.Instance.WriteError("AddFilesByDialog()", "Error forming file list: ", e);
            }
        }
        /// <summary>
        /// Start adding files
        /// </summary>
        /// <param name="fileNames">list of file names</param>
        internal static void AddFiles(string[] fileNames)
        {
            try
            {
                // This throw is caught below and only logged.
                if (fileNames == null) throw new ArgumentNullException("fileNames");
                StartAdding(fileNames.Length);
                // Runs between the started notification and the first file read.
                AppVM.DoEvents();
                foreach (string fileName in fileNames)
                {
                    // Stop is checked before each file. Once it is set, the remaining files are
                    // skipped but the loop still completes and FinishedAdding still runs. A file
                    // that can't be read is logged and skipped in the same way.
                    try
                    {
                        if (!Stop) ProcessInputFile(fileName);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.WriteError("AddFiles()", "Error reading file '" + fileName + "': ", ex);
                    }
                }
                FinishedAdding();
            }
            catch (Exception e)
            {
                Logger.Instance.WriteError("AddFiles()", "Error forming file list: ", e);
            }
        }
        /// <summary>
        /// Open dialog and let user to select files.
        /// </summary>
        /// <returns>List with the selected files.</returns>
        private static string[] GetSelectedFilesByDialog()
        {
            OpenFileDialog fileDialog = new OpenFileDialog {Multiselect = true};
            if (Model.Config.IsAudio)
            {
                fileDialog.Filter = Helpers.GetAudioFilesFormatsFilter();
            }
            else
            {
                fileDialog.Filter = Helpers.GetVideoFilesFormatsFilter();
            }
            // ShowDialog returns a nullable bool here, so a cancel or a null result both fall
            // through to the empty array.
            if (fileDialog.ShowDialog() == true)
            {
                if (fileDialog.FileNames != null)
                    return fileDialog.FileNames;
            }
            // Never returns null, so AddFiles always gets an array.
            return new string[0];
        }
        /// <summary>
        /// Notify that start adding files.
        /// </summary>
        /// <param name="filesCount">Number of added files</param>
        private static void StartAdding(int filesCount)
        {
            // Results are static and shared, so anything left from an earlier run is dropped
            // first.
            _inputResult.Clear();
            if (OnProcessedFile != null)
                OnProcessedFile(null, new StartedAddingFilesEventArgs(filesCount));
        }
        /// <summary>
        /// Notify that adding files finished.
        /// </summary>
        private static void FinishedAdding()
        {
            // The listener gets an array copy together with the Stop flag before the list is
            // cleared and Stop is reset for the next run.
            if (OnProcessedFile != null)
                OnProcessedFile(null, new FinishedAddingFilesEventArgs(_inputResult.ToArray(), Stop));
            Stop = false;
            _inputResult.Clear();
        }
        /// <summary>
        /// Processing user input file - create <see cref="FileForConvert"/> for it and open file to get information.
        /// </summary>
        /// <param name="fileName">file name</param>
        private static void ProcessInputFile(string fileName)
        {
            // A missing path is skipped silently: no event is raised and it is not added to the
            // results.
            if (!File.Exists(fileName)) return;
            FileInfo fileInfo = new FileInfo(fileName);
            FileForConvert currentFile = new FileForConvert(fileInfo);
            // File data is read before listeners see the file.
            VideoRenderer.Instance.ReadFileDataInputOption(currentFile);
            if (OnProcessedFile != null)
                OnProcessedFile(null, new AddingCurrentFileEventArgs(currentFile));
            _inputResult.Add(currentFile);
        }
        
        private static List<FileForConvert> _inputResult = new List<FileForConvert>();
        #endregion
    }
}
