// Tests of the log file's record lines.
using System;
using System.IO;
using System.Linq;
using Sytemex.Converter.UI.Utils;
using Xunit;

namespace SytemexConverter.Tests
{
    public class LogWriterToTextFileTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own temporary log path, because xUnit builds a new instance of the
        /// class for every test and so no two tests share a file.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N") + ".log");

        /// <summary>
        /// xUnit calls Dispose after every test, so the log written by that test is deleted.
        /// </summary>
        public void Dispose()
        {
            File.Delete(_file);
        }

        [Theory]
        [InlineData(TypeLogRecord.Error, "ERROR >>> ")]
        [InlineData(TypeLogRecord.Warning, "warning > ")]
        [InlineData(TypeLogRecord.Info, "          ")]
        [InlineData((TypeLogRecord)7, "E R R O R - LOG TYPE ERROR ")]
        public void RecordLineStartsWithThePrefixOfItsType(TypeLogRecord type, string prefix)
        {
            string[] lines = Write(new LoggedRecord(type, DateTime.Now, "Proc", "text"));

            // The record is found by its ending rather than its position, because the file may
            // hold other lines; Single also fails the test if the record appears twice.
            string record = lines.Single(x => x.EndsWith(" - Proc: text", StringComparison.Ordinal));
            Assert.StartsWith(prefix, record, StringComparison.Ordinal);
            // This check pins the prefix to its exact length. For Info the prefix is ten spaces,
            // so the character at index 10 must not be a space, which would fail if the writer
            // padded more.
            Assert.False(char.IsWhiteSpace(record[prefix.Length]));
        }

        [Fact]
        public void ExceptionIsWrittenWithItsTypeStackAndInnerException()
        {
            Exception exception;
            try
            {
                throw new InvalidOperationException("outer", new ArgumentException("inner"));
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            string[] lines = Write(new LoggedRecord(TypeLogRecord.Error, DateTime.Now, "Proc", "failed", exception));

            int record = Array.FindIndex(lines, x => x.EndsWith(" - Proc: failed", StringComparison.Ordinal));
            Assert.Equal("Exception: System.InvalidOperationException - outer", lines[record + 1]);
            // Only the first line of the stack trace is compared, with any trailing carriage
            // return removed.
            Assert.Equal("StackTrace: " + exception.StackTrace.Split('\n')[0].TrimEnd('\r'), lines[record + 2]);
            Assert.StartsWith("InnerExeption: System.ArgumentException: inner", string.Join("\n", lines.Skip(record + 3)));
        }

        private string[] Write(LoggedRecord record)
        {
            // The writer is disposed before the file is read back.
            using (var writer = new LogWriterToTextFile(_file, false))
                writer.WriteLog(record);
            return File.ReadAllLines(_file);
        }
    }
}
