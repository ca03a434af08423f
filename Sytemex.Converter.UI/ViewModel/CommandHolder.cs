using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Sytemex.Converter.UI.ViewModel
{
    /// <summary>
    /// Keeps one RelayCommand per command property, so a property returns the same command on
    /// every read.
    /// </summary>
    public class CommandHolder
    {
        #region Private data
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();
        #endregion

        #region Public methods
        /// <summary>
        /// Same as the overload below, for an action that takes no command parameter.
        /// </summary>
        public ICommand GetOrCreateCommand<T>(Expression<Func<T>> commandProperty, Action execute)
        {
            return GetOrCreateCommand(commandProperty, parameter => execute());
        }

        /// <summary>
        /// The command is keyed by the name of the property in the expression, e.g.
        /// () => ClearListCommand; it is created on the first call only.
        /// </summary>
        public ICommand GetOrCreateCommand<T>(Expression<Func<T>> commandProperty, Action<object> execute)
        {
            string name = ((MemberExpression)commandProperty.Body).Member.Name;
            ICommand command;
            if (!_commands.TryGetValue(name, out command))
            {
                command = new RelayCommand(execute);
                _commands.Add(name, command);
            }
            return command;
        }
        #endregion
    }
}
