namespace Sytemex.Converter.UI.Utils
{
	/// <summary>
	/// Kind of a log record; LogWriterToTextFile picks the line prefix by it.
	/// </summary>
	public enum TypeLogRecord
	{
		Error,
		Warning,
		Info
	}
}
