/*
 * Code-behind for the prompt shown while a conversion is paused. Its two buttons pass the decision
 * to the ConvertFormVM given at construction: ContinueConvert resumes the conversion and
 * ExitFromConvert stops it.
 */
using System.Windows;
using System.Windows.Controls;
using Sytemex.Converter.UI.ViewModel;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// Asks, while the conversion is paused, whether to continue it or to stop it.
    /// </summary>
    public partial class StopConvertMessageForm : UserControl
    {
        #region Fields
        private ConvertFormVM _convertFormVM;
        #endregion
        #region Constructors
        public StopConvertMessageForm(ConvertFormVM convertFormVM)
        {
            InitializeComponent();
            // The caller supplies the view model and shares it with this form, which only calls
            // it.
            _convertFormVM = convertFormVM;
        }
        #endregion
        #region Event handlers
        private void btnContinueConvert_Click(object sender, RoutedEventArgs e)
        {
            _convertFormVM.ContinueConvert();
        }
        private void btnStopConvert_Click(object sender, RoutedEventArgs e)
        {
            _convertFormVM.ExitFromConvert();
        }
        #endregion
    }
}
