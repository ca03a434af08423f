using System.Globalization;
using System.Threading;
using System.Windows;
using Sytemex.Converter.UI.Model;
using Sytemex.Converter.UI.Utils;
using Sytemex.Converter.UI.ViewModel;
using Sytemex.VideoConverter.ConversionCore;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// Interaction logic for App.xaml: the program's start.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The UI culture and the conversion core's logger are set before any form or the
        /// renderer exists, then the skin the config names is loaded and the main window shown.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Thread.CurrentThread.CurrentUICulture = new CultureInfo(Languages.GetLanguage(Config.Instance.ActiveLanguage).Culture);

            CAVWrapper.SetLogger(Logger.Instance);
            CAVWrapper.LogFolder = AppVM.GetFolderForSaveLog();

            AppVM.LoadSkin();

            new MainWindow().Show();
        }
    }
}
