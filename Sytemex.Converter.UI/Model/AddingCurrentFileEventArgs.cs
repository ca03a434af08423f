/*
 * Event data carrying one FileForConvert, fixed at construction and exposed through the read-only
 * File property.
 */
using System;
using System.IO;
using Sytemex.Converter.UI.Utils;

namespace Sytemex.Converter.UI.Model
{
	public class AddingCurrentFileEventArgs : AddingFilesEventArgs
	{
		#region Constructors

		public AddingCurrentFileEventArgs(FileForConvert file)
		{
			_file = file;
		}
		#endregion Constructors


		#region Public Properties

		private FileForConvert _file;
		public FileForConvert File
		{
			get { return _file; }
		}

		#endregion Public Properties


	}
}
