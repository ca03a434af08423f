namespace Sytemex.Converter.UI.ViewModel
{
	using System.ComponentModel;

	public class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
	{
		#region Commands
		private CommandHolder _commands;
		public CommandHolder Commands
		{
			get
			{
				return _commands ?? (_commands = new CommandHolder());
			}
		}
		#endregion
			


		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region IDataErrorInfo Members

		public virtual string Error
		{
			get { return string.Empty; }
		}

		public virtual string this[string columnName]
		{
			get { return string.Empty; }
		}

		#endregion
	}
}
