/*
 * Backs the log-in page shown inside the generic window: it holds the message text and colour, the
 * log-in button's enabled state, the focus flag and the two link addresses, and runs the log-in
 * call. DoLogIn is guarded by the base class's command flag and validates both fields. It then
 * calls the API request handler with the shared ApiProcess, and on a valid token records the user,
 * removes the process and closes the owner window. Closing the window calls OnClosing, which
 * cancels the process and the log-in token source when no user is authenticated.
 */
using System;
using System.Windows.Media;
using RalvoNor.Addin.Excel.Authentication;
using RalvoNor.Addin.Excel.UI.GenericWindow;
using RalvoNor.Addin.Excel.UI.Shared;

namespace RalvoNor.Addin.Excel.UI.Authentication.ViewModel
{
    internal class AuthenticationViewModel : ViewModelBase
    {
        internal string ForgottenPasswordUrl { get; set; }
        internal string EulaUrl { get; set; }
        internal readonly GenericWindow.GenericWindow OwnerWindow;
        private readonly RalvoNorApplication _application;
        private readonly ApiClient.ApiProcess _apiProcess;

        private bool _logInIsEnabled;
        public bool LogInIsEnabled
        {
            get => _logInIsEnabled;
            set
            {
                if (value != _logInIsEnabled)
                {
                    _logInIsEnabled = value;
                    OnPropertyChanged(nameof(LogInIsEnabled));
                }
            }
        }

        internal AuthenticationViewModel(GenericWindow.GenericWindow ownerWindow, RalvoNorApplication application, ApiClient.ApiProcess apiProcess, string openingMessage, Color colour)
        {
            OwnerWindow = ownerWindow;
            _application = application;
            _apiProcess = apiProcess;

            // A null opening message falls back to the default prompt in black; otherwise the
            // message uses the given colour, which the authentication window passes as red.
            if (openingMessage != null)
            {
                UpdateMessage(openingMessage, colour);
            }
            else
            {
                UpdateMessage(Properties.Resources.GenericWindowLogInDefaultMessage, Colors.Black);
            }

            // Throws if the configured trunk URL is null or not an absolute URI, so the page
            // cannot be built without it.
            var fullTrunkUrlUri = new Uri(application.CurrentApplicationConfig.FullTrunkUrl);
            LogInIsEnabled = true;
            ForgottenPasswordUrl = fullTrunkUrlUri.Scheme + @"://" + fullTrunkUrlUri.Host + @"/password.php";
            EulaUrl = @"https://www.vendor.example/eula.php";
        }

        internal override void OnClosing()
        {
            try
            {
                // With no authenticated user at close, the in-flight request is cancelled by its
                // id and the application-level log-in token source is cancelled too.
                if (!_application.UserAuthentication.UserIsAuthenticated)
                {
                    _application.CurrentApiRequestProcesses.CancelProcess(_apiProcess.GetProcessId());
                    _application.UserAuthentication.ApplicationLevelLogInUserCancellationTokenSource.Cancel();
                }

                _application.UserAuthentication.GetLogInDialogOpen = false;
            }
            finally
            {
                // Reset in finally so the command flag and button state are restored even when the
                // cancellation calls throw.
                DisableCommand = false;
                LogInIsEnabled = true;
            }
        }

        /// <summary>
        /// The email is checked first, so when both fields are blank only the blank user name
        /// message is shown.
        /// </summary>
        private bool ValidateCredentials(string email, string password)
        {
            if (!ValidateEmail(email))
            {
                return false;
            }

            if (!ValidatePassword(password))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null message is ignored and the previous text and colour stay; otherwise both are
        /// replaced, with a new brush each time.
        /// </summary>
        internal void UpdateMessage(string errorMessage, Color color)
        {
            if (errorMessage != null)
            {
                LogInInfoTextBlockText = errorMessage;
                LogInInfoTextBlockForeground = new SolidColorBrush(color);
            }
        }

        private string _logInInfoTextBlockText;
        public string LogInInfoTextBlockText
        {
            get => _logInInfoTextBlockText;
            set
            {
                _logInInfoTextBlockText = value;
                OnPropertyChanged(nameof(LogInInfoTextBlockText));
            }
        }

        private SolidColorBrush _logInInfoTextBlockForeground;
        public SolidColorBrush LogInInfoTextBlockForeground
        {
            get => _logInInfoTextBlockForeground;
            set
            {
                _logInInfoTextBlockForeground = value;
                OnPropertyChanged(nameof(LogInInfoTextBlockForeground));
            }
        }

        private bool _focusOnEmailTextBox;
        public bool FocusOnEmailTextBox
        {
            get => _focusOnEmailTextBox;
            set
            {
                // If the stored value already equals the new one it is inverted instead, so
                // setting true twice stores true then false; a change is raised on every set.
                _focusOnEmailTextBox = _focusOnEmailTextBox == value ? !value : value;
                OnPropertyChanged(nameof(FocusOnEmailTextBox));
            }
        }

        internal async System.Threading.Tasks.Task DoLogIn(string email, string password)
        {
            // Test-and-set on the base flag: a second call while a log-in runs returns here,
            // before the try, so it does not clear the flag the first call holds.
            if (!SetDisableCommandTrueIfFalse())
            {
                return;
            }

            try
            {
                if (!ValidateCredentials(email, password))
                {
                    return;
                }

                UpdateMessage(@"Authenticating...", Colors.Black);
                LogInIsEnabled = false;

                var response = await _application.CurrentApiRequestHandler.LogIn(email, password, _application, _apiProcess);

                // A token is accepted only with status Ok and no error; anything else or a
                // user cancellation shows a message.
                if (_apiProcess.IsCancellationRequested || ResponseIsNotValid(response.WrappedData))
                {
                    // Unless there was an error then the user cancelled...
                    var errorMessage = response.WrappedData == null ? response.GetErrorMessage() ??
                                                                  response.ApiProcessError.PluginErrorType
                            .EnumDescription() : response.WrappedData.Error;

                    // Shown in red, after which focus is requested on the email box.
                    UpdateMessage(errorMessage, Colors.Red);
                    FocusOnEmailTextBox = true;
                    return;
                }

                // Reached only with status Ok, a token and no error; closing the owner window then
                // runs OnClosing through the window's Closing handler.
                _application.UserAuthentication.AuthenticateUser(email, response.WrappedData.Token);
                response.WrappedData.BatchSettings?.UpdateFactBatchParameters();
                _apiProcess.RemoveProcess(_application);
                OwnerWindow.Close();
            }
            finally
            {
                DisableCommand = false;
                LogInIsEnabled = true;
            }
        }

        /// <summary>
        /// True for a null response or token, any status other than Ok, or any non-null error.
        /// </summary>
        private bool ResponseIsNotValid(AuthenticationResponse response)
        {
            if (response?.Token == null)
            {
                return true;
            }

            if (response.Status != AuthenticationResponseStatusEnum.Ok)
            {
                return true;
            }

            if (response.Error != null)
            {
                return true;
            }
            return false;
        }

        private bool ValidateEmail(string email)
        {
            if (!string.IsNullOrWhiteSpace(email))
            {
                return true;
            }

            UpdateMessage(Properties.Resources.LoginBlankUserNameMessage, Colors.Red);
            return false;
        }

        private bool ValidatePassword(string password)
        {
            if (!string.IsNullOrWhiteSpace(password))
            {
                return true;
            }

            UpdateMessage(Properties.Resources.LoginBlankPasswordMessage, Colors.Red);
            return false;
        }
    }
}
