/*
 * Drives conversion of a queue of files through the one converter supplied by CAVWrapper, and
 * reads each file's metadata and snapshots for display. Files are kept in _dicFiles under keys 0,
 * 1, 2 in the order they were added, and _tasksFinished doubles as the key of the file being
 * converted, so a converter task is built for one file at a time. When the converter reports
 * termination, OnTerminateInfo passes the outcome to the task manager and then retries the same
 * file or moves to the next key. After the last file it hands over to the task manager and
 * FilesController. Several calls return at once when no converter was created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CAVEditLib;
using Sytemex.VideoConverter.ConversionCore;
using Sytemex.Converter.UI.Utils;
using System.Runtime;
using System.Windows;

namespace Sytemex.Converter.UI.Model
{
    public sealed class VideoRenderer : IDisposable
    {
        // The only instance in the app.
        private static VideoRenderer _instance;
        /// <summary>
        /// The instance is created on first access, and its constructor initialises CAVWrapper, so
        /// the first read of this property loads the converter.
        /// </summary>
        public static VideoRenderer Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new VideoRenderer();
                return _instance;
            }
        }
        private CAVEditLib.ICAVConverter _converter;
        private ConversionTaskManager _taskManager;
        /// <summary>
        /// Counts the files whose conversion has finished; since keys start at 0, it is also the
        /// key of the file now being converted.
        /// </summary>
        private int _tasksFinished = 0;
        /// <summary>
        /// Each key is the count before the add, so keys run from 0 to Count-1 in add order, and a
        /// file added twice gets two keys.
        /// </summary>
        private Dictionary<int, FileForConvert> _dicFiles = new Dictionary<int, FileForConvert>();
        private OutputVideoOptions _outputVideoOptions = null;
        
        private VideoRenderer()
        {
            CAVWrapper.Initialize();
            _converter = CAVWrapper.Converter;

            _outputVideoOptions = new OutputVideoOptions();
            _outputVideoOptions.SetConverter(_converter);
            // Without a converter no event handlers are attached, and the methods that check
            // _converter do nothing.
            if (_converter != null)
            {
                CAVWrapper.OnProgressInfo += new ProgressInfoEventHandler(OnProgressInfo);
                CAVWrapper.OnTerminateInfo += new TerminateInfoEventHandler(OnTerminateInfo);
            }
        }

        /// <summary>
        /// Reset to null by ClearTask.
        /// </summary>
        internal static FrameSize RecomendedFrameSize { get; set; }

        public string OutputDirectory { get; set; }
        public bool IsNeedJoinFiles { get; set; }

        private bool _isConvertingFiles = false;
        /// <summary>
        /// True from StartConvert until the queue is finished, stopped or cleared.
        /// </summary>
        internal bool IsConvertingFiles { get { return _isConvertingFiles; } }

        public void AddTask(FileForConvert file)
        {
            // Example: adding A, B and C gives keys 0, 1 and 2, and only A's converter task is
            // built now; B and C are prepared one at a time by StartNextConversion as earlier
            // files finish.
            _dicFiles.Add(_dicFiles.Count, file);
            if (_dicFiles.Count == 1)
                InitConversionTask(file);
        }


        /// <summary>
        /// The file is loaded into the converter's probe only long enough to copy its metadata into
        /// file and grab its snapshots; the finally block closes it again so the probe is free for
        /// the next file. A failed load logs the probe's last error and leaves file unchanged.
        /// </summary>
        public void ReadFileDataInputOption(FileForConvert file)
        {
            if (file == null || file.FileInfo == null)
                return;

            Logger.Instance.WriteInfo("ReadFileDataInputOption()", "Reading data from file \"" + file.FileInfo.FullName + "\"");

            if (_converter == null)
                return;

            if (!_converter.AVPrope.LoadFile(file.FileInfo.FullName, ""))
            {
                Logger.Instance.WriteError("ViderRender.ReadFileDataInputOption()", "Error loading file: " + file.FileInfo.FullName + Environment.NewLine + "***File load error: " + _converter.AVPrope.LastErrMsg);
                return;
            }
            try
            {
                _outputVideoOptions.InitInputOptions();
                ReadInputFileData(file);

                // Snapshot errors are caught here, so metadata already read is kept; an error
                // while reading metadata skips the snapshots and goes to the outer catch.
                try
                {
                    Logger.Instance.WriteInfo("ReadFileDataInputOption()", "Reading snapshots from file \"" + file.FileInfo.Name + "\"");
                    VideoImagesExtractor.SetFileImages(_converter, file);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteError("ViderRender.ReadFileDataInputOption()", "Error getting snapshots from video", ex);
                }
            }
            catch (Exception err)
            {
                Logger.Instance.WriteError("ViderRender.ReadFileDataInputOption()", "Error initializing conversion file", err);
            }
            finally
            {
                _converter.AVPrope.CloseFile();
            }

            Logger.Instance.WriteInfo("ReadFileDataInputOption()", "Reading file data \"" + file.FileInfo.Name + "\" completed successfully.");
        }

        /// <summary>
        /// Stops the converter, drops its tasks and resets the queue, counter and converting flag,
        /// so the next AddTask starts again at key 0. If a step throws, the error is logged and the
        /// steps after it do not run.
        /// </summary>
        internal void ClearTask()
        {
            if (_converter == null)
                return;
            try
            {
                RecomendedFrameSize = null;
                _converter.Stop(true);
                _converter.ClearTasks();
                _dicFiles.Clear();
                _tasksFinished = 0;
                _isConvertingFiles = false;
                Logger.Instance.WriteInfo("ViderRender.ClearTask()","Tasks cleared successfully");
            }
            catch (Exception err)
            {
                Logger.Instance.WriteError("ViderRender.RemoveFileToConvert()", "Error clearing tasks", err);
            }
        }

        #region VideoConvertUtils

        internal void StartConvert()
        {
            if (_converter == null)
                return;
            if (_dicFiles.Count==0)
                return;
            if (_isConvertingFiles)
                return;
            
            // Returns when every queued file is marked IsErrorConverted; for example, three files
            // that all have errors give 3 == 3, so nothing is started.
            if (_dicFiles.Values.Count(x => x.IsErrorConverted) == _dicFiles.Values.Count())
                return;

            CAVWrapper.StartConvert();
            // While this flag is set, repeat calls return early; only OnTerminateInfo or ClearTask
            // clears it.
            _isConvertingFiles = true;
            Logger.Instance.WriteInfo("ViderRender.StartConvert()", "Conversion process started");
        }

        internal void ConvertStop()
        {
            Logger.Instance.WriteInfo("VideoRenderer.ConvertStop()", "Stopping conversion");
            CAVWrapper.StopConvert();
            if (IsNeedJoinFiles)
            {
                // With joined files the split indicator on the first list entry is hidden, which
                // needs the collection to hold at least one entry.
                FilesController.Instance.FileForConvertCollection[0].SplitVisibility = Visibility.Hidden;
            }
            // _taskManager is assigned in InitConversionTask, so this relies on a task having been
            // initialised; ClearTask then empties the queue after the manager is reset.
            _taskManager.ResetState();
            ClearTask();
        }

        internal void RestoreFiles()
        {
            // The visible list is cleared and refilled from the queued files, in the dictionary's
            // enumeration order.
            FilesController.Instance.ClearCollection();
            
            foreach(FileForConvert file in _dicFiles.Values)
            { FilesController.Instance.FileForConvertCollection.Add(file); }
        }

        internal void ConvertPause()
        {
            _converter.Pause();
            // The split indicator follows the pause state: it is hidden here and shown again by
            // ConvertContinue.
            if (IsNeedJoinFiles) { FilesController.Instance.FileForConvertCollection[0].SplitVisibility = Visibility.Hidden; }
        }

        internal void ConvertContinue()
        {
            _converter.Resume();
            if (IsNeedJoinFiles) { FilesController.Instance.FileForConvertCollection[0].SplitVisibility = Visibility.Visible; }
        }
        #endregion

        #region ConversionTasks

        private void AddTask(ICInputOptions inputOptions, ICOutputOptions outputOptions, FileForConvert fileForConvert)
        {
            if (_converter == null)
                return;
            if (inputOptions == null || outputOptions == null)
                return;
            // The name is Unicode-normalised to form C and every literal "N/A" is removed before
            // the converter sees it; this cleaned name is also the one stored as the result file.
            outputOptions.FileName = outputOptions.FileName.Normalize();
            outputOptions.FileName = outputOptions.FileName.Replace("N/A", "");
            int taskIndex = _converter.AddTask(inputOptions.FileName, outputOptions.FileName);
            // A negative index means the converter refused the task, and its last error message is
            // stored on the file through SetError.
            if (taskIndex < 0)
            {
                Logger.Instance.WriteError("VideoRender.AddFile()", "*** Add Task Failed: " + _converter.LastErrMsg);
                fileForConvert.SetError(_converter.LastErrMsg); 
            }
            else
            {
                // Replaces the result path recorded in InitConversionTask with the cleaned name.
                fileForConvert.FileInfoResultConvert = new System.IO.FileInfo(outputOptions.FileName);  
                Logger.Instance.WriteInfo("VideoRender.AddFile()", "*** File has been added to the convert list ");
            }
        }

        /// <summary>
        /// Requires the file to be loaded in the probe. The audio format is the first three letters
        /// of the first audio stream's codec name in upper case, so "vorbis" gives "VOR", and files
        /// with no audio stream get "N/A". A codec name shorter than three characters throws, and
        /// ReadFileDataInputOption catches and logs it.
        /// </summary>
        private void ReadInputFileData(FileForConvert fileForConvert)
        {
            fileForConvert.Duration = _converter.AVPrope.FileStreamInfo.Duration;
            fileForConvert.FormatVideo = _converter.AVPrope.FormatName.ToUpperInvariant();
            if (_converter.AVPrope.FirstAudioStreamIndex < 0)
                fileForConvert.FormatAudio = "N/A";
            else
                fileForConvert.FormatAudio = (_converter.AVPrope.FirstAudioStreamInfo.CodecName.Substring(0, 3).ToUpperInvariant());
            fileForConvert.VideoOriginalHeight = _converter.AVPrope.FirstVideoStreamInfo.Height;
            fileForConvert.VideoOriginalWidth = _converter.AVPrope.FirstVideoStreamInfo.Width;
            fileForConvert.IsContentSubtitle = (_converter.AVPrope.FirstSubtitleStreamIndex >= 0);

        }

        /// <summary>
        /// Builds the converter task for one queued file: it loads the file into the probe, lets a
        /// fresh task manager write the output options, then registers the task. The probe is
        /// closed in finally, and an exception is logged rather than thrown, so the caller carries
        /// on.
        /// </summary>
        private void InitConversionTask(FileForConvert file)
        {
            if (_converter == null)
                return;
            if (file.FileInfo == null)
            {
                Logger.Instance.WriteError("VideoRender.AddTask()", "Try to add file for conversion with corrupted fileInfo");
                return;
            }
            Logger.Instance.WriteInfo("AddTask", "Adding file for conversion: \"" + file.FileInfo.FullName + "\"");
            
            if (!_converter.AVPrope.LoadFile(file.FileInfo.FullName, ""))
            {
                Logger.Instance.WriteError("VideoRender.AddTask()", "Error loading file: " + file.FileInfo.FullName+ Environment.NewLine + "***File load error: " + _converter.AVPrope.LastErrMsg);
                return;
            }

            try
            {
                // Clears a start time left in the shared input options by an earlier task.
                _outputVideoOptions.InitInputOptions();
                // The manager obtained here is the one later used by OnProgressInfo,
                // OnTerminateInfo, ConvertStop and FinishConversion.
                _taskManager = ConversionTaskManager.GetTaskManager();
                _taskManager.SetFileForConvert(file);
                _taskManager.SetOutputOptions(_converter, _outputVideoOptions);

                // This is set after the output options are written, so the input again names the
                // file loaded in the probe.
                _converter.InputOptions.FileName = _converter.AVPrope.FileName;

                // An empty output name records no result file; otherwise the path is stored before
                // AddTask cleans it and may replace it.
                file.FileInfoResultConvert = string.IsNullOrEmpty(_converter.OutputOptions.FileName) ? null : new System.IO.FileInfo(_converter.OutputOptions.FileName);
                
                AddTask(_converter.InputOptions, _converter.OutputOptions, file);
            }
            catch (Exception err)
            {
                Logger.Instance.WriteError("ViderRender.AddFileToConvert()", "Error initializing conversion file parameters and adding it to conversion tasks", err);
            }
            finally
            {
                _converter.AVPrope.CloseFile();
            }
            Logger.Instance.WriteInfo("AddTask", "Task added.");
        }

        private void DoNextConversion()
        {
            _tasksFinished++;
            // Example with three files: after the first finishes the counter is 1, the converter's
            // tasks are cleared and key 1 is started; after the third the counter reaches 3 and
            // FinishConversion runs.
            if (_tasksFinished == _dicFiles.Count)
            {
                FinishConversion();
            }
            else
            {
                _converter.ClearTasks();
                StartNextConversion();
            }
        }
        private void FinishConversion()
        {
            CAVWrapper.StopTimer();
            Logger.Instance.WriteInfo("ViderRender.OnConvertCompleted()", "All files converted successfully.");

            // When the task manager reports everything done, its state is reset and
            // FilesController is notified; otherwise FilesController starts another pass, with
            // true passed when files are joined.
            if (_taskManager.OnAllCompleted())
            {
                _taskManager.ResetState();
                FilesController.Instance.ConvertCompleted();
                IsNeedJoinFiles = false;
            }
            else
            {
                if (IsNeedJoinFiles)
                {
                    FilesController.Instance.StartConvert(true);
                }
                else
                {
                    FilesController.Instance.StartConvert();
                }
            }
        }

        private void RestartConversion()
        {
            // The counter is not advanced, so StartNextConversion initialises and starts the same
            // file again.
            _converter.ClearTasks();
            StartNextConversion();
        }

        private void OnConvertCompleted()
        {
            // The task manager's IsConversionComplete decides whether this file is done or must be
            // converted again.
            if (_taskManager.IsConversionComplete)
                DoNextConversion();
            else
                RestartConversion();
            
        }

        private void StartNextConversion()
        {
            // The guard stops after the last key. StartConvert is able to run here because
            // OnTerminateInfo has already cleared the converting flag.
            if (_tasksFinished < _dicFiles.Count)
            {
                InitConversionTask(_dicFiles[_tasksFinished]);
                StartConvert();
            }
        }

        private void OnProgressInfo(ICProgressInfo progressInfo)
        {
            // Progress events are passed unchanged to the current task manager.
            _taskManager.OnProgressInfo(progressInfo);
         }
        
        private void OnTerminateInfo(ICTerminateInfo terminateInfo)
        {
            int taskIndex = terminateInfo.TaskIndex;
            bool failed = terminateInfo.Exception;
            // A negative TaskIndex is ignored, and an index that is not a queue key is logged and
            // ignored.
            if (taskIndex < 0)
                return;
            if (!_dicFiles.ContainsKey(taskIndex))
            {
                Logger.Instance.WriteError("OnProgressInfo()", "couldn't find file by taskIndex");
                return;
            }

            // The file is looked up by the finished count, which is the key of the file in
            // progress; if it is already marked converted, the event is dropped as a repeat.
            FileForConvert convertedFile = _dicFiles[_tasksFinished];
            if (convertedFile.IsConverted)
                return;

            // The flag is cleared before the follow-up, so StartConvert, reached through
            // StartNextConversion, is not stopped by its own guard.
            _isConvertingFiles = false;
            
            // The task manager receives either the failure message or a success call before
            // OnConvertCompleted asks it whether the file is complete.
            if (failed)
            {
                _taskManager.OnCompletedError(terminateInfo.ExceptionMsg);
            }
            else
                _taskManager.OnCompleted();

            OnConvertCompleted();
        }
        #endregion

        public void Dispose()
        {
            // Releases the resources held by CAVWrapper.
            CAVWrapper.FreeResources();
        }
    }
}
