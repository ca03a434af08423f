using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Owns the list of files to convert and runs their conversion through VideoRenderer.
    /// </summary>
    public class FilesController
    {
        #region Constants
        /// <summary>
        /// Height of a row of the file list, as in ReorderableListBox.
        /// </summary>
        private const int FILE_ROW_HEIGHT = 70;
        #endregion

        #region Fields
        private static FilesController _instance;
        private readonly ObservableCollection<FileForConvert> _fileForConvertCollection = new ObservableCollection<FileForConvert>();
        private bool _isReplacePrevious;
        private bool _isJoined;
        #endregion

        /// <summary>
        /// Files read by FilesInput come back through its finished event.
        /// </summary>
        private FilesController()
        {
            FilesInput.OnProcessedFile += FilesInput_OnProcessedFile;
        }

        #region Properties
        public static FilesController Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new FilesController();
                return _instance;
            }
        }

        public ObservableCollection<FileForConvert> FileForConvertCollection
        {
            get { return _fileForConvertCollection; }
        }

        /// <summary>
        /// Height of the visible part of the file list, in pixels.
        /// </summary>
        public static int HightFileListWorkArea { get; set; }

        /// <summary>
        /// True while files are dragged over the file list.
        /// </summary>
        public static bool IsDragFilesEnabled { get; set; }

        /// <summary>
        /// True when every row fits the visible part of the list, so it needs no scrolling.
        /// </summary>
        public bool IsShowAllFiles
        {
            get { return _fileForConvertCollection.Count * FILE_ROW_HEIGHT <= HightFileListWorkArea; }
        }
        #endregion

        /// <summary>
        /// Raised when every queued file has been handled; the result says whether all of them
        /// converted without error.
        /// </summary>
        public event EventHandler<ConvertedEventArgs> EndConverted;

        #region Adding files
        public static void AddFilesByDialog(bool isReplacePrevious)
        {
            Instance._isReplacePrevious = isReplacePrevious;
            FilesInput.AddFilesByDialog();
        }

        /// <summary>
        /// Each file is probed and added to the list, after the present ones or in their place.
        /// </summary>
        public static void AddFiles(bool isReplacePrevious, params string[] files)
        {
            Instance._isReplacePrevious = isReplacePrevious;
            if (Instance._isJoined)
                Instance.AddJoinedFiles(files);
            else
                FilesInput.AddFiles(files);
        }

        /// <summary>
        /// The files added next are the joined file that replaces the pieces while the conversion
        /// goes on: they are read at once, without the wait form and its stop button.
        /// </summary>
        internal void Joined()
        {
            _isJoined = true;
        }

        private void AddJoinedFiles(string[] files)
        {
            _isJoined = false;
            if (_isReplacePrevious)
                ClearCollection();
            foreach (string fileName in files)
            {
                FileForConvert file = new FileForConvert(new FileInfo(fileName));
                VideoRenderer.Instance.ReadFileDataInputOption(file);
                _fileForConvertCollection.Add(file);
            }
        }

        private void FilesInput_OnProcessedFile(object sender, AddingFilesEventArgs e)
        {
            FinishedAddingFilesEventArgs finished = e as FinishedAddingFilesEventArgs;
            if (finished == null)
                return;
            // Files read before the user stopped the adding are kept.
            if (_isReplacePrevious)
                ClearCollection();
            foreach (FileForConvert file in finished.Files)
                _fileForConvertCollection.Add(file);
        }
        #endregion

        #region List
        /// <summary>
        /// Puts the file before the given one (the row under the drop line), or last when there is
        /// none.
        /// </summary>
        public void InsertFile(FileForConvert file, FileForConvert next)
        {
            if (file == null)
                return;
            int index = next == null ? _fileForConvertCollection.Count : _fileForConvertCollection.IndexOf(next);
            _fileForConvertCollection.Insert(index, file);
        }

        public void RemoveFile(FileForConvert file)
        {
            _fileForConvertCollection.Remove(file);
        }

        public void ClearCollection()
        {
            _fileForConvertCollection.Clear();
        }

        /// <summary>
        /// Number of rows that hold a file.
        /// </summary>
        public int GetCountFiles()
        {
            return _fileForConvertCollection.Count(x => x.IsNotEmpty);
        }
        #endregion

        #region Conversion
        public void StartConvert()
        {
            StartConvert(false);
        }

        /// <summary>
        /// Queues every file of the list and starts. A new conversion first resets the files and
        /// the renderer; the second pass of a join (isJoinContinued) keeps the state the join set.
        /// </summary>
        public void StartConvert(bool isJoinContinued)
        {
            if (!isJoinContinued)
                ResetConvert();
            foreach (FileForConvert file in _fileForConvertCollection)
                if (file.IsNotEmpty)
                    VideoRenderer.Instance.AddTask(file);
            VideoRenderer.Instance.StartConvert();
        }

        public static void ConvertPause()
        {
            VideoRenderer.Instance.ConvertPause();
        }

        public static void ConvertContinue()
        {
            VideoRenderer.Instance.ConvertContinue();
        }

        public void ConvertStop()
        {
            VideoRenderer.Instance.ConvertStop();
        }

        internal void ConvertCompleted()
        {
            if (EndConverted != null)
                EndConverted(this, new ConvertedEventArgs(_fileForConvertCollection.All(x => !x.IsErrorConverted)));
        }

        /// <summary>
        /// Empties the renderer's queue and returns every file to "not converted".
        /// </summary>
        public void ResetConvert()
        {
            VideoRenderer.Instance.ClearTask();
            foreach (FileForConvert file in _fileForConvertCollection)
            {
                file.IsConverted = false;
                file.IsConverting = false;
                file.IsErrorConverted = false;
                file.PercentConverted = 0;
            }
        }
        #endregion

        #region Results
        /// <summary>
        /// Opens the output folder in the file manager.
        /// </summary>
        public void OpenResultFolder()
        {
            string folder = VideoRenderer.Instance.OutputDirectory;
            if (String.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            try
            {
                Process.Start(folder);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteError("FilesController.OpenResultFolder()", "Couldn't open \"" + folder + "\"", ex);
            }
        }

        /// <summary>
        /// Writes the converted files into a new playlist in Config.PlaylistFolder and opens it in
        /// iTunes.
        /// </summary>
        public void ExportResultsToItunes()
        {
            Playlist playlist = new Playlist();
            foreach (FileForConvert file in _fileForConvertCollection)
                if (file.IsConverted)
                    playlist.Add(file.FileInfoResultConvert);

            string path = playlist.Save(new DirectoryInfo(Config.PlaylistFolder));
            if (String.IsNullOrEmpty(path))
                return;
            try
            {
                Process.Start("iTunes.exe", "\"" + path + "\"");
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteError("FilesController.ExportResultsToItunes()", "Couldn't hand \"" + path + "\" to iTunes", ex);
            }
        }
        #endregion
    }
}
