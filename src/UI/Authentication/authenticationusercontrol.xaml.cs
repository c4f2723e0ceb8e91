/*
 * Code-behind for the log-in control: it takes its view model from the DataContext once the panel
 * loads and routes Enter, the log-in and cancel buttons and the two hyperlinks to it. The handlers
 * rely on that Loaded step having set the view model field.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Logging;
using RalvoNor.Addin.Excel.UI.Authentication.ViewModel;

namespace RalvoNor.Addin.Excel.UI.Authentication
{
    internal partial class AuthenticationUserControl
    {
        private static readonly ILog CommonLogger = LogManager.GetLogger<AuthenticationUserControl>();
        private AuthenticationViewModel _authenticationViewModel;

        public AuthenticationUserControl()
        {
            InitializeComponent();
        }

        private async void AuthenticationUserControl_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (!(sender is AuthenticationUserControl))
            {
                return;
            }

            // Enter with either field empty does nothing, whereas the button passes empty fields
            // on, so the view model shows the blank-field message.
            if (e.Key == Key.Return)
            {
                var email = ((AuthenticationUserControl)sender).UserEmailTextBox.Text;

                if (string.IsNullOrEmpty(email))
                {
                    return;
                }

                var passwordBox = ((AuthenticationUserControl)sender).UserPassword;

                if (passwordBox == null || string.IsNullOrEmpty(passwordBox.Password))
                {
                    return;
                }

                await _authenticationViewModel.DoLogIn(email, passwordBox.Password);
            }
        }

        private async void LogOnButton_OnClick(object sender, RoutedEventArgs e)
        {
            await _authenticationViewModel.DoLogIn(UserEmailTextBox.Text, UserPassword.Password);
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Closing the owner window runs the view model's OnClosing, which cancels the request
            // if nobody is authenticated.
            _authenticationViewModel.OwnerWindow.Close();
        }

        private void AuthenticationUserControlStackPanel_OnLoaded(object sender, RoutedEventArgs e)
        {
            _authenticationViewModel = (AuthenticationViewModel)DataContext;
            _authenticationViewModel.FocusOnEmailTextBox = true;
        }

        private void Hyperlink_OnClickForgottenPassword(object sender, RoutedEventArgs e)
        {
            // Opens the address through the shell; Handled stops the click from routing further.
            Process.Start(new ProcessStartInfo(_authenticationViewModel.ForgottenPasswordUrl));
            e.Handled = true;
        }

        private void Hyperlink_OnClickEula(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(_authenticationViewModel.EulaUrl));
            e.Handled = true;
        }

    }
}
