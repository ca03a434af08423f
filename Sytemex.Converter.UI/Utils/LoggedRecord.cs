/*
 * Holds one log entry: its time, procedure, message and kind, plus an optional exception wrapped
 * in LoggedExeption. The longer constructor fills the same fields and adds the exception only when
 * one is given.
 */
using System;

namespace Sytemex.Converter.UI.Utils
{
    public class LoggedRecord
    {
        public DateTime DateLog { get; set; }
        public string ProcedureName { get; set; }
        public string Message { get; set; }
        public TypeLogRecord Type { get; set; }
        public LoggedExeption Exeption { get; set; }

        public void SetLoggedExeption(Exception ex)
        {
            // A null exception leaves Exeption as it was, so it stays null after construction.
            if (ex != null)
                Exeption = new LoggedExeption(ex);
        }

        public LoggedRecord(TypeLogRecord typeLog, DateTime dateLog, string procedureName, string text)
        {
            DateLog = dateLog;
            Message = text;
            Type = typeLog;
            ProcedureName = procedureName;
        }

        public LoggedRecord(TypeLogRecord typeLog, DateTime dateLog, string procedureName, string text, Exception exception)
            : this(typeLog, dateLog, procedureName, text)
        {
            if (exception != null)
                SetLoggedExeption(exception);
        }
    }
}
