/*
 * Event arguments for adding files: an abstract base that carries no data, and a subclass for the
 * start of adding that carries a count fixed at construction.
 */
using Sytemex.Converter.UI.Utils;
using System;

namespace Sytemex.Converter.UI.Model
{
	public abstract class AddingFilesEventArgs : EventArgs
	{
		#region Constructor

		protected AddingFilesEventArgs()
		{
		}

		#endregion // Constructor
	}

	public class StartedAddingFilesEventArgs : AddingFilesEventArgs
	{
		#region Private fields

		private int _count;

		#endregion

		#region Public properties

		public int Count
		{
			get
			{
				return _count;
			}
		}
		#endregion

		#region Constructor

		public StartedAddingFilesEventArgs( int count)
		{
			_count = count;
		}

		#endregion
	}
}
