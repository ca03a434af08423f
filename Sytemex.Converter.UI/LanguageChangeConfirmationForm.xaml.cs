/*
 * Confirmation control that keeps the main window it is given and asks that window to close the
 * form when its button is clicked.
 */
using System;
using System.Windows.Controls;

namespace Sytemex.Converter.UI
{
    public partial class LanguageChangeConfirmationForm : UserControl
    {
        private MainWindow _mainWindow;

        public LanguageChangeConfirmationForm(MainWindow mainWindow)
            : base()
        {
            InitializeComponent();
            _mainWindow = mainWindow;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // With no window given, the click does nothing.
            if (_mainWindow != null)
                _mainWindow.CloseLanguageChangeConfirmationForm();
        }
    }
}
