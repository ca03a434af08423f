/*
 * Converts a file for DVD output by setting the target type to DVD and, once the converted file
 * exists, building a DVD folder from it with the bundled dvdauthor tool. Two dvdauthor runs are
 * made in order, the first adding the converted file as a title and the second writing the table
 * of contents. Only when both exit with code 0 is the converted file deleted and the file's result
 * pointed at the new folder. Each run goes on a worker thread while the calling thread waits on a
 * shared flag until it ends.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using CAVEditLib;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.Model
{
    internal class CTMDvd : ConversionTaskManager
    {
        /// <summary>
        /// dvdauthor is looked up in a folder beside the application, and that folder is also used
        /// as its working directory.
        /// </summary>
        private static readonly string _dvdauthorLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                                                         "dvdauthor");
        private static readonly string _dvdauthorExe = Path.Combine(_dvdauthorLocation, "dvdauthor.exe");

        #region overriden methods

        /// <summary>
        /// The folder is built before base.OnCompleted, so when authoring succeeds the base
        /// completion already sees the folder as the result.
        /// </summary>
        internal override void OnCompleted()
        {
            CreateFolderStructure();
            base.OnCompleted();
        }

        protected override OutputFileParameters CreateConversionParameters(FileForConvert file, CVideoStreamInfo videoStream)
        {
            // Starts from the base parameters and changes only the target type.
            var conversionParameters = base.CreateConversionParameters(file, videoStream);
            conversionParameters.TargetType = COptionTargetType.OTT_DVD;
            return conversionParameters;
        }
        #endregion

        #region private methods

        private void CreateFolderStructure()
        {
            // Without the bundled tool, or when a run of it fails, the converted file is left as
            // it is.
            if (File.Exists(_dvdauthorExe))
            {
                // {0} is the DVD folder and {1} is the converted file; both are quoted so that
                // paths with spaces stay single arguments.
                var arguments = "-t -o \"{0}\" -f \"{1}\"";
                var dvdFolderPath = GetDvdFolderName();

                arguments = string.Format(CultureInfo.InvariantCulture, arguments, dvdFolderPath,
                                          _file.FileInfoResultConvert.FullName);
                using (var process = CreateDvdAuthorProcess(arguments))
                {
                    // When the first run fails, the second is skipped and the converted file is
                    // kept.
                    if (!StartWaitUntilProcessFinishes(process))
                        return;
                }

                arguments = "-T -o \"{0}\"";
                arguments = string.Format(CultureInfo.InvariantCulture, arguments, dvdFolderPath);
                using (var process = CreateDvdAuthorProcess(arguments))
                {
                    if (!StartWaitUntilProcessFinishes(process))
                        return;
                }

                // The converted file is deleted only after both runs have reported success.
                _file.FileInfoResultConvert.Delete();

                // From here the file's result stands for the DVD folder, not the converted file.
                _file.FileInfoResultConvert = new FileInfo(dvdFolderPath);
            }
        }

        /// <summary>
        /// Blocks the caller until dvdauthor's output stream ends, logging each line it prints.
        /// Returns true when dvdauthor started and exited with code 0.
        /// </summary>
        private static bool StartWaitUntilProcessFinishes(Process process)
        {
            // Both flags are shared with the worker thread; succeeded is written before the
            // volatile write of hasFinished, so the caller sees its final value once it reads
            // true.
            var hasFinished = false;
            var succeeded = false;
            //start another thread
            var thread = new Thread(delegate()
                                        {
                                            try
                                            {
                                                //start the process
                                                process.Start();

                                                Logger.Instance.WriteInfo("Finishing dvd folder structure creation...");
                                                // Standard output is read to its end before
                                                // WaitForExit, so the child cannot block on a full
                                                // output pipe.
                                                while (!process.StandardOutput.EndOfStream)
                                                {
                                                    Logger.Instance.WriteInfo(process.StandardOutput.ReadLine());
                                                }
                                                process.WaitForExit();
                                                // Only exit code 0 counts as success.
                                                succeeded = process.ExitCode == 0;
                                            }
                                            catch (Exception ex)
                                            {
                                                // A failure here, including a failed Start, leaves
                                                // succeeded false, and the flag below is still set,
                                                // so the waiting loop ends.
                                                Logger.Instance.WriteError("CTMDvd.StartWaitUntilProcessFinishes()", "dvdauthor failed", ex);
                                            }

                                            //you know that a process has finished running
                                            Volatile.Write(ref hasFinished, true);
                                        });
            // The calling thread spins on the flag without sleeping until the worker sets it.
            thread.Start();

            //wait until process has finished
            while (!Volatile.Read(ref hasFinished))
            {
            }
            return succeeded;
        }

        private static Process CreateDvdAuthorProcess(string parameters)
        {
            // Shell execution is turned off because standard output can only be redirected that
            // way; no console window is shown.
            var processStartInfo = new ProcessStartInfo(_dvdauthorExe, parameters);
            processStartInfo.CreateNoWindow = true;
            processStartInfo.UseShellExecute = false;
            processStartInfo.WorkingDirectory = _dvdauthorLocation;
            processStartInfo.RedirectStandardOutput = true;
            return new Process { StartInfo = processStartInfo };
        }

        /// <summary>
        /// Builds the folder path from the video name without its extension, adds the prefix
        /// "DVD_", turns spaces into underscores and places it in the converted file's directory.
        /// When a folder of that name already exists, numbered suffixes are appended until the name
        /// is free.
        /// </summary>
        private string GetDvdFolderName()
        {
            var outputDirectory = _file.FileInfoResultConvert.DirectoryName;
            var stop = false;
            var dvdFolderName = "DVD_" + Path.GetFileNameWithoutExtension(_file.NameVideo);
            dvdFolderName = dvdFolderName.Replace(' ', '_');
            var increment = 1;

            while (!stop)
            {
                if (Directory.Exists(Path.Combine(outputDirectory, dvdFolderName)))
                {
                    // Each suffix is added to the already suffixed name: "DVD_My_Clip" becomes
                    // "DVD_My_Clip_1" and then "DVD_My_Clip_1_2", not "DVD_My_Clip_2".
                    dvdFolderName = string.Format(CultureInfo.InvariantCulture, dvdFolderName + "_{0}", increment);
                    increment++;
                }
                else
                {
                    stop = true;
                }

            }

            return Path.Combine(outputDirectory, dvdFolderName);
        }

        #endregion
    }
}
