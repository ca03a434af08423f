/*
 * Code-behind for the options panel: it binds the view to an OptionsFormVM and forwards the save,
 * theme reset and link actions to it. When built with a MainWindow, saving closes the panel and
 * resetting the theme shows the window's language-changed form. The parameterless constructor
 * leaves that reference null, so those steps are skipped. A separate scrollbar and the devices
 * scroll viewer are kept in step in both directions. The hyperlink handlers open external pages
 * whose addresses end with the active language.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytemex.Converter.UI;
using Sytemex.Converter.UI.Controls;
using Sytemex.Converter.UI.Model;
using Sytemex.Converter.UI.Utils;
using Sytemex.Converter.UI.ViewModel;
using System.Diagnostics;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// Interaction logic for OptionsForm.xaml
    /// </summary>
    public partial class OptionsForm: UserControl
    {
        MainWindow _mainWindow;
        OptionsFormVM _viewModel = new OptionsFormVM();
        public OptionsForm()
        {
            InitializeComponent();
            DataContext = _viewModel;
        }

        public OptionsForm(MainWindow mainWindow) : this()
        {
            _mainWindow = mainWindow;
        }
        
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Save();
            if (_mainWindow != null)
              _mainWindow.CloseOptionForm();
         }
        
    
        private void LinkToSite_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The command parameter may be a Uri or a string. A null or badly formed string
                // makes the Uri constructor throw, and the catch logs it.
                Uri uri = e.Parameter is Uri ?
                           e.Parameter as Uri :
                          new Uri(e.Parameter as string);


                OptionsFormVM.LincToSiteEcecuted(uri);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteError("OptionForm.LinkToSite_Executed()", "Error while opening website", ex);
            }
            // Marked handled even after a failure, so the command does not route further.
            e.Handled = true;
        }

        private void BtnResetTheme_Click(object sender, RoutedEventArgs e)
        {
            OptionsFormVM.ResetTheme();
            if (_mainWindow !=null)        
                _mainWindow.ShowLanguageChangedForm();        }

        /// <summary>
        /// Copies the offset into the separate scrollbar.
        /// </summary>
        private void scrollVeiwerDevices_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Setting Value from code does not raise the scrollbar's Scroll event, so this does
            // not loop back into realScrollbar_Scroll.
            realScrollbar.Value = e.VerticalOffset;
        }

        private void realScrollbar_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            scrollVeiwerDevices.SetVerticalOffset(e.NewValue);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Config.Instance may read the settings file on first access. A null ActiveLanguage
            // leaves just the base address.
            Process.Start("http://audioconverter.example/" +Config.Instance.ActiveLanguage);
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            Process.Start("http://ebook.example/" + Config.Instance.ActiveLanguage);
        }

        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            Process.Start("http://ziparchiver.example/" + Config.Instance.ActiveLanguage);
        }

        private void Hyperlink_Click_3(object sender, RoutedEventArgs e)
        {
            Process.Start("http://burningstudio.example/" + Config.Instance.ActiveLanguage);
        }


     
        
    }
}
