// Stand-in for the COM converter library CAVEditLib: starts ffmpeg and ffprobe, which do its work.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CAVEditLib
{
    internal static class FFmpeg
    {
        /// <summary>
        /// A started ffmpeg or ffprobe (found on PATH) with its output redirected.
        /// </summary>
        internal static Process Start(string program, IEnumerable<string> args)
        {
            var info = new ProcessStartInfo(program, string.Join(" ", args.Select(Quote)))
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            return Process.Start(info);
        }

        /// <summary>
        /// Runs the program to its end and returns what it wrote to standard output; error holds
        /// what it wrote to standard error, and the result is null when it failed.
        /// </summary>
        internal static string Run(string program, IEnumerable<string> args, out string error)
        {
            using (Process process = Start(program, args))
            {
                var errorRead = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                error = errorRead.Result.Trim();
                return process.ExitCode == 0 ? output : null;
            }
        }

        internal static string Run(string program, IEnumerable<string> args)
        {
            string error;
            return Run(program, args, out error) ?? string.Empty;
        }

        private static string Quote(string arg)
        {
            return "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
