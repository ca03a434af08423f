// Stand-in for the COM converter library CAVEditLib: the converter that runs the tasks.
// It does the work through ffmpeg, one ffmpeg process a task, and reads its -progress output.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("SytemexConverter.Tests")]

namespace CAVEditLib
{
    /// <summary>
    /// How far a task has come, in microseconds.
    /// </summary>
    public interface ICProgressInfo
    {
        int TaskIndex { get; }
        long CurrentDuration { get; }
        long TotalDuration { get; }
    }

    /// <summary>
    /// How a task ended; Exception is true when it failed, with the reason in ExceptionMsg.
    /// </summary>
    public interface ICTerminateInfo
    {
        int TaskIndex { get; }
        bool Exception { get; }
        string ExceptionMsg { get; }
    }

    public interface ICAVConverter
    {
        /// <summary>Offers a licence key; conversions run only under an accepted one.</summary>
        void SetLicenseKey(string name, string key);
        bool AVLibLoaded();
        bool LoadAVLib(string path);
        /// <summary>Kept; the ffmpeg processes run at the normal priority.</summary>
        CThreadPriority ThreadPriority { get; set; }
        /// <summary>File that each task's ffmpeg command and outcome are appended to.</summary>
        string LogPath { get; set; }
        CLogLevel LogLevel { get; set; }
        /// <summary>Starts every task not yet started, in the background.</summary>
        void Start(int threadCount);
        void Stop(bool wait);
        void Pause();
        void Resume();
        int TasksCount { get; }
        ICProgressInfo get_ProgressInfo(int index);
        /// <summary>Null while the task has not ended.</summary>
        ICTerminateInfo get_TerminateInfo(int index);
        void ClearTasks();
        /// <summary>
        /// Adds a task with the current input and output options; its index, or a negative value
        /// with LastErrMsg set.
        /// </summary>
        int AddTask(string inputFileName, string outputFileName);
        string LastErrMsg { get; }
        ICAVPrope AVPrope { get; }
        ICInputOptions InputOptions { get; }
        COutputOptions OutputOptions { get; }
    }

    public class CAVConverterClass : ICAVConverter
    {
        private const string NOT_LICENSED = "The converter is not licensed: no accepted licence key was set.";

        private readonly List<ConversionTask> _tasks = new List<ConversionTask>();
        private readonly CAVPrope _prope = new CAVPrope();
        private readonly CInputOptionsClass _inputOptions = new CInputOptionsClass();
        private readonly COutputOptionsClass _outputOptions = new COutputOptionsClass();
        private bool _isLicensed;

        public CThreadPriority ThreadPriority { get; set; }
        public string LogPath { get; set; }
        public CLogLevel LogLevel { get; set; }
        public string LastErrMsg { get; private set; }
        public ICAVPrope AVPrope { get { return _prope; } }
        public ICInputOptions InputOptions { get { return _inputOptions; } }
        public COutputOptions OutputOptions { get { return _outputOptions; } }
        public int TasksCount { get { return _tasks.Count; } }

        /// <summary>
        /// No key is known to this stand-in, so every key is refused.
        /// </summary>
        public void SetLicenseKey(string name, string key)
        {
            _isLicensed = false;
        }

        /// <summary>
        /// Marks this converter licensed. Only tests call it; the program never does.
        /// </summary>
        internal void MarkLicensed()
        {
            _isLicensed = true;
        }

        /// <summary>
        /// True when ffmpeg and ffprobe can be started.
        /// </summary>
        public bool AVLibLoaded()
        {
            try
            {
                FFmpeg.Run("ffmpeg", new[] { "-version" });
                FFmpeg.Run("ffprobe", new[] { "-version" });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// ffmpeg is taken from PATH, not from the path given.
        /// </summary>
        public bool LoadAVLib(string path)
        {
            return AVLibLoaded();
        }

        public int AddTask(string inputFileName, string outputFileName)
        {
            if (!File.Exists(inputFileName))
            {
                LastErrMsg = "Input file not found: " + inputFileName;
                return -1;
            }
            if (string.IsNullOrEmpty(outputFileName))
            {
                LastErrMsg = "No output file name.";
                return -1;
            }
            var probe = new CAVPrope();
            long total = probe.LoadFile(inputFileName, _inputOptions.FileFormat) ? probe.FileStreamInfo.Duration : 0;
            total -= _inputOptions.TimeStart + _outputOptions.TimeStart;
            if (_outputOptions.TimeLength > 0 && (total <= 0 || _outputOptions.TimeLength < total))
                total = _outputOptions.TimeLength;
            _tasks.Add(new ConversionTask(_tasks.Count, inputFileName, outputFileName,
                _inputOptions.Clone(), _outputOptions.Clone(), Math.Max(total, 0)));
            return _tasks.Count - 1;
        }

        public void Start(int threadCount)
        {
            foreach (ConversionTask task in _tasks)
            {
                if (task.IsStarted)
                    continue;
                if (_isLicensed)
                    task.Start(threadCount, LogPath);
                else
                    task.Refuse(NOT_LICENSED);
            }
        }

        public void Stop(bool wait)
        {
            foreach (ConversionTask task in _tasks)
                task.Stop(wait);
        }

        public void Pause()
        {
            foreach (ConversionTask task in _tasks)
                task.Signal("-STOP");
        }

        public void Resume()
        {
            foreach (ConversionTask task in _tasks)
                task.Signal("-CONT");
        }

        public ICProgressInfo get_ProgressInfo(int index)
        {
            return _tasks[index].GetProgressInfo();
        }

        public ICTerminateInfo get_TerminateInfo(int index)
        {
            return _tasks[index].GetTerminateInfo();
        }

        public void ClearTasks()
        {
            Stop(true);
            _tasks.Clear();
        }

        private class ProgressInfo : ICProgressInfo
        {
            public int TaskIndex { get; set; }
            public long CurrentDuration { get; set; }
            public long TotalDuration { get; set; }
        }

        private class TerminateInfo : ICTerminateInfo
        {
            public int TaskIndex { get; set; }
            public bool Exception { get; set; }
            public string ExceptionMsg { get; set; }
        }

        /// <summary>
        /// One input converted to one output by one ffmpeg process, run from a background thread.
        /// </summary>
        private class ConversionTask
        {
            private readonly object _lock = new object();
            private readonly int _index;
            private readonly string _inputFileName;
            private readonly string _outputFileName;
            private readonly CInputOptionsClass _inputOptions;
            private readonly COutputOptionsClass _outputOptions;
            private readonly long _totalDuration;
            private long _currentDuration;
            private Process _process;
            private Thread _thread;
            private bool _isStopped;
            private TerminateInfo _terminateInfo;

            public ConversionTask(int index, string inputFileName, string outputFileName,
                CInputOptionsClass inputOptions, COutputOptionsClass outputOptions, long totalDuration)
            {
                _index = index;
                _inputFileName = inputFileName;
                _outputFileName = outputFileName;
                _inputOptions = inputOptions;
                _outputOptions = outputOptions;
                _totalDuration = totalDuration;
            }

            public bool IsStarted { get; private set; }

            public ICProgressInfo GetProgressInfo()
            {
                lock (_lock)
                    return new ProgressInfo { TaskIndex = _index, CurrentDuration = _currentDuration, TotalDuration = _totalDuration };
            }

            public ICTerminateInfo GetTerminateInfo()
            {
                lock (_lock)
                    return _terminateInfo;
            }

            public void Refuse(string message)
            {
                IsStarted = true;
                End(false, message);
            }

            public void Start(int threadCount, string logPath)
            {
                IsStarted = true;
                var args = new List<string> { "-hide_banner", "-nostdin", "-y", "-loglevel", "error", "-stats_period", "0.1", "-progress", "pipe:1" };
                _inputOptions.AddArguments(args, _inputFileName);
                if (threadCount > 0)
                    args.AddRange(new[] { "-threads", threadCount.ToString(CultureInfo.InvariantCulture) });
                try
                {
                    _outputOptions.AddArguments(args, _outputFileName);
                    _process = FFmpeg.Start("ffmpeg", args);
                }
                catch (Exception ex)
                {
                    End(false, ex.Message);
                    return;
                }
                Log(logPath, "ffmpeg " + string.Join(" ", args));
                _thread = new Thread(() => Run(logPath)) { IsBackground = true };
                _thread.Start();
            }

            /// <summary>
            /// Reads ffmpeg's progress lines until it exits, then records how it ended. Progress never
            /// goes back and stays within the total, though ffmpeg's own time may jitter past it.
            /// </summary>
            private void Run(string logPath)
            {
                var errorRead = _process.StandardError.ReadToEndAsync();
                string line;
                while ((line = _process.StandardOutput.ReadLine()) != null)
                {
                    long time;
                    if (line.StartsWith("out_time_us=", StringComparison.Ordinal)
                        && long.TryParse(line.Substring(12), NumberStyles.Integer, CultureInfo.InvariantCulture, out time))
                        lock (_lock)
                            _currentDuration = Math.Max(_currentDuration, Math.Min(time, _totalDuration));
                }
                _process.WaitForExit();
                string error = errorRead.Result.Trim();
                bool succeeded = _process.ExitCode == 0 && !_isStopped;
                string message = _isStopped ? "The conversion was stopped."
                    : string.IsNullOrEmpty(error) ? "ffmpeg ended with code " + _process.ExitCode : error;
                Log(logPath, succeeded ? "Done: " + _outputFileName : "Failed: " + message);
                End(succeeded, message);
            }

            private void End(bool succeeded, string message)
            {
                lock (_lock)
                {
                    if (succeeded)
                        _currentDuration = _totalDuration;
                    _terminateInfo = new TerminateInfo { TaskIndex = _index, Exception = !succeeded, ExceptionMsg = succeeded ? string.Empty : message };
                }
            }

            public void Stop(bool wait)
            {
                if (_process == null || GetTerminateInfo() != null)
                    return;
                _isStopped = true;
                try
                {
                    _process.Kill();
                }
                catch (InvalidOperationException)
                {
                    // It has already exited.
                }
                if (wait)
                    _thread.Join();
            }

            /// <summary>
            /// Sends a signal to the running ffmpeg: -STOP pauses it, -CONT resumes it.
            /// </summary>
            public void Signal(string signal)
            {
                if (_process == null || GetTerminateInfo() != null)
                    return;
                using (Process kill = FFmpeg.Start("kill", new[] { signal, _process.Id.ToString(CultureInfo.InvariantCulture) }))
                    kill.WaitForExit();
            }

            private static void Log(string logPath, string text)
            {
                if (string.IsNullOrEmpty(logPath))
                    return;
                try
                {
                    lock (typeof(ConversionTask))
                        File.AppendAllText(logPath, DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + " " + text + Environment.NewLine);
                }
                catch (IOException)
                {
                    // The log is optional.
                }
            }
        }
    }
}
