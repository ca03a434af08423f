/*
 * Writes log records as text lines to one file, opening it lazily on the first write and closing
 * it with a footer on Dispose. WriteLog picks a prefix by record type and hands off to
 * WriteMessageToTextFile, which formats time, procedure name, message and any exception details.
 * Failures opening the file or writing a record go to the console rather than propagate; only a
 * null record throws.
 */
using System;
using System.IO;

namespace Sytemex.Converter.UI.Utils
{
	internal class LogWriterToTextFile : IDisposable
	{
		private static readonly string _prefixError	= "ERROR >>> ";
		private static readonly string _prefixWarning = "warning > ";
		private static readonly string _prefixInfo = "          ";
		/// <summary>
		/// Written when a record's type matches none of Error, Warning or Info.
		/// </summary>
		private static readonly string _prefixLog = "E R R O R - LOG TYPE ERROR ";

		private StreamWriter		_writerTextFile;				// Log file
		private FileStream			_textFileStream = null;			// Log file-stream
		private bool				_isOpenAttempted = false;
		private StreamWriter WriterTextFile
		{
			get
			{
				// Only one open attempt is made: if it fails, the writer stays null and every
				// later write returns without output.
				if( !_isOpenAttempted )
				{
					OpenWriterTextFile();
					_isOpenAttempted = true;
				}
				return _writerTextFile;
			}
		}
		private bool				_isWriteDateTime = false;
		private string				_strFilePath = "LogSytemexConverter.log";
		public bool					IsOverrideLogFile { get; set; }
		private bool				_writeProcedureName = true;
		public LogWriterToTextFile( string strFilePath, bool isWriteDateTime)
		{
			_isWriteDateTime	= isWriteDateTime;
			_strFilePath		= strFilePath;
			// Defaults to true, so each run truncates the log; set it to false before the first
			// write to append to an existing file.
			IsOverrideLogFile	= true;
		}

		private void WriteMessageToTextFile( LoggedRecord log, string prefix )
		{
			if( WriterTextFile == null )
			{
				return;
			}
			if( log != null )
			{
				WriterTextFile.Write( prefix );
				if( _isWriteDateTime )
				{
					// Pads milliseconds to three digits after the DateTime's default text: 7
					// becomes .007, 45 becomes .045, 123 stays .123.
					if( log.DateLog.Millisecond >= 100 )
					{
						WriterTextFile.Write( log.DateLog + "." + log.DateLog.Millisecond );
					}
					else if( log.DateLog.Millisecond < 10 )
					{
						WriterTextFile.Write( log.DateLog + ".00" + log.DateLog.Millisecond );
					}
					else
					{
						WriterTextFile.Write( log.DateLog + ".0" + log.DateLog.Millisecond );
					}
				}
				else
				{
					// Without the date flag, only the long time string is written, with no date or
					// milliseconds.
					WriterTextFile.Write( log.DateLog.ToLongTimeString() );
				}
				WriterTextFile.Write(" - ");
				if( _writeProcedureName )
				{
					WriterTextFile.Write( log.ProcedureName );
					WriterTextFile.Write( ": " );
				}
				WriterTextFile.WriteLine( log.Message );
				if( log.Exeption != null )
				{
					WriterTextFile.WriteLine( "Exception: " + log.Exeption.ExepType + " - " + log.Exeption.Message );
					WriterTextFile.WriteLine( "StackTrace: " + log.Exeption.StackTrace );
					WriterTextFile.WriteLine( "InnerExeption: " + log.Exeption.InnerExeption );
				}
				// A multi-line message is followed by a blank line to separate it from the next
				// record.
				if( log.Message.IndexOf( System.Environment.NewLine, StringComparison.OrdinalIgnoreCase ) > -1 )
				{
					WriterTextFile.WriteLine();
				}
			}
			else
			{
				WriterTextFile.WriteLine( "E R R O R  -->> Got log withoug content" );
			}
		}

		private void OpenWriterTextFile()
		{
			try
			{
				FileMode fileMode;
				if( ! ( System.IO.File.Exists(_strFilePath) ) || IsOverrideLogFile )
				{
					fileMode = FileMode.Create;
				}
				else
				{
					fileMode = FileMode.Append;
				}
				// FileShare.ReadWrite lets other processes open the log while it is held, and
				// AutoFlush below pushes each write straight to the file.
				_textFileStream = System.IO.File.Open( _strFilePath, fileMode, FileAccess.Write, FileShare.ReadWrite );
				_writerTextFile = new StreamWriter( _textFileStream );
				_writerTextFile.AutoFlush = true;
				_writerTextFile.WriteLine();
				_writerTextFile.WriteLine( "******************************************************" );
				_writerTextFile.WriteLine( "          Log start - " + DateTime.Now );
				_writerTextFile.WriteLine( "******************************************************" );
			}
			catch( Exception ex)
			{
				Console.WriteLine( "Error opening log: " + ex.Message );
			}
		}

		#region ILogWriter Members

		public void WriteLog( LoggedRecord log )
		{
			if( log == null )
			{
				// Thrown before the try block, so this is the one error from WriteLog that reaches
				// the caller.
				throw new ArgumentNullException( "log" );
			}
			try
			{
				string prefix = _prefixLog;
				switch( log.Type )
				{
				case TypeLogRecord.Error:
					prefix = _prefixError;
					break;
				case TypeLogRecord.Warning:
					prefix = _prefixWarning;
					break;
				case TypeLogRecord.Info:
					prefix = _prefixInfo;
					break;
				}
				WriteMessageToTextFile( log, prefix );
			}
			catch( Exception ex)
			{
				Console.WriteLine( "Error writing log record: " + ex.Message );
			}

		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Close();
		}

		#endregion

		private void Close( )
		{
			// Does nothing if the file was never opened or failed to open.
			if( _writerTextFile != null && _writerTextFile.BaseStream != null )
			{
				_writerTextFile.WriteLine( "******************************************************" );
				_writerTextFile.WriteLine( "          Closing time - " + DateTime.Now );
				_writerTextFile.WriteLine( "******************************************************" );
				_writerTextFile.WriteLine();
				_writerTextFile.WriteLine();
				_writerTextFile.Flush();
				_writerTextFile.Close();
				_textFileStream.Close();
			}
		}
	}
}
