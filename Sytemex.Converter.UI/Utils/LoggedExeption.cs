using System;

namespace Sytemex.Converter.UI.Utils
{
	/// <summary>
	/// The parts of an exception that a log record keeps as text.
	/// </summary>
	public class LoggedExeption
	{
		public string ExepType { get; set; }
		public string Message { get; set; }
		public string StackTrace { get; set; }
		/// <summary>
		/// The inner exception in full (type, message and stack), or an empty string.
		/// </summary>
		public string InnerExeption { get; set; }

		public LoggedExeption(Exception exception)
		{
			ExepType = exception.GetType().FullName;
			Message = exception.Message;
			StackTrace = exception.StackTrace;
			InnerExeption = exception.InnerException == null ? string.Empty : exception.InnerException.ToString();
		}
	}
}
