/*
 * Drives one shared COM video converter through static state. Initialize creates the converter,
 * sets its license, loads the AV library and builds a polling timer. If creation fails, it
 * registers the library with regsvr32 once and retries. StartConvert applies the thread priority,
 * log settings and thread count, then starts the converter and the timer. Each timer tick reads
 * every task's progress and termination info and raises OnProgressInfo and OnTerminateInfo.
 * StopConvert halts both the converter and the polling, and FreeResources clears tasks and
 * disposes the timer. Initialize must run before StartConvert.
 */
using System;
using System.Windows.Forms;
using CAVEditLib;
using System.Diagnostics;
using System.Globalization;

namespace Sytemex.VideoConverter.ConversionCore
{
    public delegate void ProgressInfoEventHandler(ICProgressInfo info);
    public delegate void TerminateInfoEventHandler(ICTerminateInfo info);

    public static class CAVWrapper
    {
        private const string LIBAV_PATH = @"\LibAV";
        private const string CAVEDIT_LIB_NAME = @"CAVEditLib.dll";
        private const string SEED = "LICENSE_NAME_PLACEHOLDER";
        private const string KEY = "LICENSE_KEY_PLACEHOLDER";
        private const string _logFileName = @"LogCAV.txt";

        private static bool _isLoadedAVLib = false;
        private static ICAVConverter _converter = null;
        private static Timer _timerConvert;
        private static CLogLevel _logLevel = CLogLevel.LL_VERBOS;
        private static CThreadPriority _threadPriority = CThreadPriority.THREAD_PRIORITY_ABOVE_NORMAL;
        /// <summary>
        /// Processor count plus one, for example 5 on a four-core machine; Initialize recomputes
        /// the same value through GetCountThreads.
        /// </summary>
        private static int _threadCount = Environment.ProcessorCount + 1;

        public static event ProgressInfoEventHandler OnProgressInfo;
        public static event TerminateInfoEventHandler OnTerminateInfo;

        private static string _logFolder;
        public static string LogFolder
        {
            get { return _logFolder; }
            set { _logFolder = value; }
        }
        
        private static ILogger _logger;
        private static ILogger Logger
        {
            get { return CAVWrapper._logger; }
            set { CAVWrapper._logger = value; }
        }
        public static void SetLogger(ILogger logger)
        {
            Logger = logger;
        }

        public static ICAVConverter Converter
        {
            get { return CAVWrapper._converter; }
        }
        
        public static void Initialize()
        {
            OpenConverter(true);
            _converter.SetLicenseKey(SEED,KEY);
            ConverterLoadAVLib();
            // A Windows Forms timer raises Tick on the thread running the message loop, so the
            // progress and terminate handlers run there; Interval stays at its default of 100 ms.
            _timerConvert = new Timer();
            _timerConvert.Tick +=new EventHandler(TimerConvert_Tick);
            _threadCount = GetCountThreads();
        }

        public static void StartConvert()
        {
            _converter.ThreadPriority = _threadPriority;
            // Plain concatenation, so LogFolder must end with a path separator: C:\Logs\ gives
            // C:\Logs\LogCAV.txt.
            _converter.LogPath = LogFolder + _logFileName;
            _converter.LogLevel = _logLevel;
            // Logger is used here without a null check, so SetLogger must be called before
            // StartConvert.
            Logger.WriteInfo("ViderRender.StartConvert()", String.Format(CultureInfo.InvariantCulture, "mConverter Params: ThreadPriority='{0}' LogPath='{1}'  LogLevel='{2}' mThreadCount='{3}'", _converter.ThreadPriority, _converter.LogPath, _converter.LogLevel, _threadCount));
 
            _converter.Start(_threadCount);
            _timerConvert.Start();
        }

        public static void StopConvert()
        {
            // Returns without action before a converter exists; the timer is stopped only after
            // the converter's Stop call returns.
            if (_converter != null)
            {
                _converter.Stop(true);
                StopTimer();
            }
        }
        
        public static void StopTimer()
        {
            if (_timerConvert != null)
                _timerConvert.Stop();
        }

        /// <summary>
        /// The flag limits recovery to one registration. The first COMException runs regsvr32 and
        /// retries with first set to false. A second COMException is logged and returns false
        /// instead of recursing again.
        /// </summary>
        private static bool OpenConverter(bool first)
        {
            try
            {
                _converter = new CAVConverterClass();
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (first)
                {
                    if (RegisterCAVEditLib())
                    {
                        Logger.WriteWarning("OpenConverter()", "СОМ object CAVEditLib is registered");
                        return OpenConverter(false);
                    }
                    Logger.WriteError("OpenConverter()", "СОМ object CAVEditLib registration failed");
                    return false;
                }
                Logger.WriteError("OpenConverter()", "Error opening converter", ex);
                return false;
            }
            return true;
        }

        private static bool RegisterCAVEditLib()
        {
            bool res = true;

            try
            {
                Logger.WriteWarning("ViderRender.RegisterCAVEditLib()", "Started registration of CAVEditLib.dll");

                ProcessStartInfo procInfo = new ProcessStartInfo();
                string libPath = AppDomain.CurrentDomain.BaseDirectory + CAVEDIT_LIB_NAME;
                string regPath = Environment.SystemDirectory + @"\regsvr32.exe";
                Logger.WriteInfo(String.Format(CultureInfo.InvariantCulture, "Looking for CAVEditLib in {0}", libPath));
                Logger.WriteInfo(String.Format(CultureInfo.InvariantCulture, "Looking for regsvr32 in {0}", regPath));
                
                // The /s switch runs regsvr32 without dialogs, and quoting keeps a base directory
                // containing spaces as one argument.
                procInfo.Arguments = "\"" + libPath + "\" /s";
                procInfo.FileName = regPath;
                procInfo.CreateNoWindow = true;
                procInfo.RedirectStandardOutput = true;
                procInfo.UseShellExecute = false;

                Logger.WriteInfo(String.Format(CultureInfo.InvariantCulture, "StartInfo: {0} : {1}", procInfo.FileName, procInfo.Arguments));

                using (Process process = Process.Start(procInfo))
                {
                    // Standard output is drained before WaitForExit, so a full redirect buffer
                    // cannot stall the child process while this method waits.
                    while (!process.StandardOutput.EndOfStream)
                        Logger.WriteInfo("Registration: " + process.StandardOutput.ReadLine());

                    process.WaitForExit();

                    // A nonzero exit code means regsvr32 could not register the library.
                    res = process.ExitCode == 0;
                    Logger.WriteInfo("Registration CAVEDITLIB complete, exit code " + process.ExitCode.ToString(CultureInfo.InvariantCulture) + ".");
                }
            }
            catch (Exception ex)
            {
                // Any failure to launch or read the process counts as an unsuccessful
                // registration.
                Logger.WriteError("ViderRender.RegisterCAVEditLib()", "Error registering CAVEditLib.dll", ex);
                res = false;
            }
            return res;

        }

        private static void TimerConvert_Tick(object sender, EventArgs e)
        {
            if (_converter == null || _threadCount <= 0)
                return;

            // TasksCount is reread on each iteration. Every index yields one progress event, and a
            // terminate event follows only when the converter returns non-null info for that task.
            for (int i = 0; i < _converter.TasksCount; i++)
            {
                //Task Info
                ICProgressInfo info = _converter.get_ProgressInfo(i);

                //пробрасываем Progress наружу
                if (OnProgressInfo != null)
                    OnProgressInfo(info);

                //уведомление о сбое
                ICTerminateInfo tinfo = _converter.get_TerminateInfo(i);
                if (tinfo != null && OnTerminateInfo != null)
                    OnTerminateInfo(tinfo);
            }
        }

        private static int GetCountThreads()
        {
            return Environment.ProcessorCount + 1;
        }

        private static void ConverterLoadAVLib()
        {
            if (_converter == null) return;

            // Loading from the LibAV folder under the base directory is attempted only when the
            // converter reports the library is not loaded; failure is logged, not thrown, so
            // Initialize still completes.
            _isLoadedAVLib = _converter.AVLibLoaded();
            if (!_isLoadedAVLib)
            {
                string libPath = AppDomain.CurrentDomain.BaseDirectory + LIBAV_PATH;
                _isLoadedAVLib = _converter.LoadAVLib(libPath);
                if (!_isLoadedAVLib)
                {
                    Logger.WriteError("ViderRender.AddFileToConvert()", "AVLIB not loaded from path: " + libPath);
                }
            }
        }

        /// <summary>
        /// Clears the converter's task list and disposes the timer; it does not stop the converter
        /// itself, which StopConvert does.
        /// </summary>
        public static void FreeResources()
        {
            if (_converter != null)
                _converter.ClearTasks();

            if (_timerConvert != null)
                _timerConvert.Dispose();
        }
    }
}
