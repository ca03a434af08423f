/*
 * Base view model: it raises property-change notifications with the caller's member name filled in
 * by the compiler. It gives each view model a lazily built CommandHolder for command properties,
 * and reports no validation errors unless a subclass overrides the IDataErrorInfo members.
 */
namespace Sytemex.Converter.UI.ViewModel
{
	using System;
	using System.ComponentModel;
	using System.Linq.Expressions;
	using System.Runtime.CompilerServices;
	using System.Windows.Input;

	public class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
	{
		#region Commands
		private CommandHolder _commands;
		public CommandHolder Commands
		{
			get
			{
				// Built on first access, so view models that never use commands never create a
				// holder.
				return _commands ?? (_commands = new CommandHolder());
			}
		}

		/// <summary>
		/// The command of the given property, from this view model's Commands.
		/// </summary>
		protected ICommand GetOrCreateCommand<T>(Expression<Func<T>> commandProperty, Action<object> execute)
		{
			return Commands.GetOrCreateCommand(commandProperty, execute);
		}
		#endregion
			


		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// With CallerMemberName, calling this from a property setter with no argument sends that
		/// property's name.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region IDataErrorInfo Members

		/// <summary>
		/// An empty string means no error. Subclasses override these to add validation.
		/// </summary>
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
