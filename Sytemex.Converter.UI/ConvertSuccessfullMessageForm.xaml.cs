/*
 * Code-behind for the control shown after a conversion finishes: each of its three buttons
 * forwards to a method of the conversion view model and holds no logic itself.
 */
using System.Windows;
using System.Windows.Controls;
using Sytemex.Converter.UI.ViewModel;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// This form will be shown, when file will be completed.
    /// </summary>
    public partial class ConvertSuccessfullMessageForm : UserControl
    {
        #region Fields
        private ConvertFormVM _convertFormVM;
        #endregion
        #region Constructors
        public ConvertSuccessfullMessageForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The button handlers call the view model passed here; the parameterless constructor
        /// leaves it unset.
        /// </summary>
        public ConvertSuccessfullMessageForm(ConvertFormVM convertFormVM)
        {
            InitializeComponent();
            _convertFormVM = convertFormVM;
        }
        #endregion
        #region Event handlers
        private void BtnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            _convertFormVM.SuccessfullClick();
        }
        private void btnBackToList_Click(object sender, RoutedEventArgs e)
        {
            _convertFormVM.BackToListClick();
        }
        private void btnExportToItunes_Click(object sender, RoutedEventArgs e)
        {
            _convertFormVM.ExportToItunes();
        }
        #endregion
    }
}
