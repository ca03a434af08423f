/*
 * Code-behind for a user control that loads its XAML and binds it to its own new
 * VMWaitItemsAddingForm, set as DataContext so every binding in the markup reads from that view
 * model.
 */
using Sytemex.Converter.UI.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// Interaction logic for WaitItemsAddingForm.xaml
    /// </summary>
    public partial class WaitItemsAddingForm : UserControl
    {
        VMWaitItemsAddingForm _viewModel;
        public WaitItemsAddingForm()
        {
            InitializeComponent();
            _viewModel = new VMWaitItemsAddingForm();
            DataContext = _viewModel;      
        }
    }
}
