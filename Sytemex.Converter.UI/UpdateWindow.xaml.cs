/*
 * Update prompt dialog: every command and click handler ends it by setting DialogResult, true for
 * yes and false for no or the second button. Version is a dependency property so the window's
 * markup can bind to it. IsEnableToolTip is registered with a default of false but has no property
 * wrapper here.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Sytemex.Converter.UI
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow : Window
    {
        /// <summary>
        /// Static fields are initialized in the order written, and each property is registered once
        /// through its helper method.
        /// </summary>
        public static readonly DependencyProperty VersionProperty = InitializeVersionProperty();
        public static readonly DependencyProperty IsEnableToolTipProperty = InitializeIsEnableToolTipProperty();

        private static DependencyProperty InitializeVersionProperty()
        {
            // Defaults to an empty string, so a window with no version set shows none.
            return DependencyProperty.Register("Version", typeof(String), typeof(UpdateWindow), new PropertyMetadata(string.Empty));
        }

        private static DependencyProperty InitializeIsEnableToolTipProperty()
        {
            return DependencyProperty.Register("IsEnableToolTip", typeof(Boolean), typeof(UpdateWindow), new PropertyMetadata(false));
        }

        public String Version
        {
            get
            {
                return (string)GetValue(VersionProperty);
            }
            set
            {
                SetValue(VersionProperty, value);
            }
        }

        public UpdateWindow()
        {
            InitializeComponent();
            // This is set in the constructor because WPF refuses to change AllowsTransparency once
            // the window has been shown.
            AllowsTransparency = true;
        }

        void Yes_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // On a window opened with ShowDialog, setting DialogResult closes it and returns the
            // value to the caller.
            DialogResult = true;
        }

        void No_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Only forwards to the base handler.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The second button dismisses the prompt as a "no".
            DialogResult = false;
        }

        /// <summary>
        /// Same result as Yes_Executed, triggered by a click instead of a command.
        /// </summary>
        private void ActiveButton_Click(Object sender,RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ActiveButton_ClickNo(Object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
