using System;
using System.Windows.Input;
using Sytemex.Converter.UI.Properties;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// Class that provides all the routed UI commands used by this application.
    /// </summary>
    /// <example>
    /// <code>
    /// ProjectCommands.Add
    /// </code>
    /// </example>
    public static class ProjectCommands
    {
        /// <summary>
        /// Each command is created once per process and shared, so every menu item, toolbar button
        /// and CommandBinding that names ProjectCommands.Add routes to the same instance. The text
        /// comes from Resources when the type first initializes, so a later culture change does not
        /// update it.
        /// </summary>
        private static readonly RoutedUICommand _add = new RoutedUICommand(Resources.Add, "Add", typeof(ProjectCommands));
        /// <summary>
        /// Gets the value that represents `Add` visual tree menu item and toolbar button.
        /// </summary>
        public static RoutedUICommand Add
        {
            get
            {
                return _add;
            }
        }

        /// <summary>
        /// Same pattern as Add. The second argument is the command's Name, which is not localized
        /// and identifies the command apart from its display text.
        /// </summary>
        private static readonly RoutedUICommand _delete = new RoutedUICommand(Resources.Delete, "Delete", typeof(ProjectCommands));
        /// <summary>
        /// Gets the value that represents `Delete` visaul tree menu item and toolbar button.
        /// </summary>
        public static RoutedUICommand Delete
        {
            get
            {
                return _delete;
            }
        }

        /// <summary>
        /// Copy, Paste and Cut share the pattern. These are separate from ApplicationCommands, so
        /// bindings must name ProjectCommands and not the built-in commands.
        /// </summary>
        private static readonly RoutedUICommand _copy = new RoutedUICommand(Resources.Copy, "Copy", typeof(ProjectCommands));
        /// <summary>
        /// Gets the value that represents `Copy` visaul tree menu item and toolbar button.
        /// </summary>
        public static RoutedUICommand Copy
        {
            get
            {
                return _copy;
            }
        }

        /// <summary>
        /// Paste command. It needs its own CommandBinding because it is unrelated to
        /// ApplicationCommands.Paste.
        /// </summary>
        private static readonly RoutedUICommand _paste = new RoutedUICommand(Resources.Paste, "Paste", typeof(ProjectCommands));
        /// <summary>
        /// Gets the value that represents `Paste` visaul tree menu item and toolbar button.
        /// </summary>
        public static RoutedUICommand Paste
        {
            get
            {
                return _paste;
            }
        }

        /// <summary>
        /// Cut command. Its display text is read from Resources once, like the others.
        /// </summary>
        private static readonly RoutedUICommand _cut = new RoutedUICommand(Resources.Cut, "Cut", typeof(ProjectCommands));
        /// <summary>
        /// Gets the value that represents `Cut` visaul tree menu item and toolbar button.
        /// </summary>
        public static RoutedUICommand Cut
        {
            get
            {
                return _cut;
            }
        }
    }
}
