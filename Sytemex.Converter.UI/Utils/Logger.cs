/*
 * Lazily created single logger that writes records to a text file in the folder AppVM supplies.
 * Each public Write method funnels into one private WriteLog, which builds a record with the
 * current time and hands it to the file writer only while the configuration allows logging. Errors
 * raised while building or writing a record are printed to the console instead of reaching the
 * caller.
 */
using System;
using System.Globalization;
using Sytemex.Converter.UI.ViewModel;
using Sytemex.VideoConverter.ConversionCore;
using Sytemex.Converter.UI.Model;


namespace Sytemex.Converter.UI.Utils
{
  public sealed class Logger : IDisposable, ILogger
  {
    private static Logger _instance;
    private LogWriterToTextFile _logWriter;

    internal static Logger Instance
    {
      get
      {
        // Created on first use and kept afterwards; Dispose does not clear it.
        if (_instance == null) _instance = new Logger();
        return _instance;
      }
    }

    private Logger()
    {
      string folderName = AppVM.GetFolderForSaveLog();
      // The file name is appended to the folder string as is, with no separator added.
      _logWriter = new LogWriterToTextFile(folderName + "LogSytemexConverter.log", true);
    }

    private void WriteLog(TypeLogRecord typeLog, string procedureName, string text)
    {
      WriteLog(typeLog, procedureName, text, null);
    }

    private void WriteLog(TypeLogRecord typeLog, string procedureName, string text, Exception exception)
    {
      if (_logWriter == null)
        return;

      // Checked on every record, so switching the setting takes effect for the next write.
      if (Config.ShouldWriteLog)
      {
        try
        {
          LoggedRecord record = new LoggedRecord(typeLog, DateTime.Now, procedureName, text, exception);
          _logWriter.WriteLog(record);
        }
        catch (Exception ex)
        {
          Console.WriteLine("Error forming log record: " + ex.Message);
        }
      }
    }

    #region Процедуры добавления в лог записей разного типа

    /// <summary>
    /// Сообщения (Info)
    /// </summary>
    /// <param name="text"></param>
    public void WriteInfo(string text)
    {
      WriteInfo("", text);
    }

    /// <summary>
    /// Сообщения (Info)
    /// </summary>
    public void WriteInfo(string text, params object[] parameters)
    {
      // Formatting happens before the try in WriteLog, so a text that does not match its arguments
      // throws to the caller; the procedure name is left empty.
      WriteInfo("", String.Format(CultureInfo.InvariantCulture, text, parameters));
    }

    /// <summary>
    /// Сообщения (Info)
    /// </summary>
    /// <param name="procedureName"></param>
    /// <param name="text"></param>
    public void WriteInfo(string procedureName, string text)
    {
      // A call with exactly two strings binds here, not to the params overload, so the first
      // string becomes the procedure name and is not formatted.
      WriteLog(TypeLogRecord.Info, procedureName, text);
    }

    /// <summary>
    /// Сообщения (Info)
    /// </summary>
    /// <param name="procedureName"></param>
    /// <param name="text"></param>
    /// <param name="parameters"></param>
    public void WriteInfo(string procedureName, string text, params object[] parameters)
    {
      WriteLog(TypeLogRecord.Info, procedureName, String.Format(CultureInfo.InvariantCulture, text, parameters));
    }

    /// <summary>
    /// Предупреждения (Warning)
    /// </summary>
    /// <param name="procedureName"></param>
    /// <param name="text"></param>
    public void WriteWarning(string procedureName, string text)
    {
      WriteLog(TypeLogRecord.Warning, procedureName, text);
    }

    /// <summary>
    /// Ошибки (Error)
    /// </summary>
    /// <param name="procedureName"></param>
    /// <param name="text"></param>
    public void WriteError(string procedureName, string text)
    {
      WriteLog(TypeLogRecord.Error, procedureName, text);
    }

    /// <summary>
    /// Ошибки (Error)
    /// </summary>
    /// <param name="procedureName"></param>
    /// <param name="text"></param>
    /// <param name="exception"></param>
    public void WriteError(string procedureName, string text, Exception exception)
    {
      WriteLog(TypeLogRecord.Error, procedureName, text, exception);
    }
    #endregion

    public void Dispose()
    {
      if (_logWriter != null)
        _logWriter.Dispose();
    }
  }
}
