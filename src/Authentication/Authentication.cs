/*
 * Tracks the signed-in user's token, email and locale, and the headers sent with API calls.
 * Signing in puts the token into the headers and persists the email and token to the registry;
 * signing out deletes both keys and drops the token header. A lock guards a login-dialog flag so
 * only one dialog opens at a time, and each new dialog gets a fresh cancellation source.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using Common.Logging;
using RalvoNor.Addin.Excel.Properties;

namespace RalvoNor.Addin.Excel.Authentication;

internal class Authentication
{

    internal bool UserIsAuthenticated {get; set; }

    internal bool TriggerLoginFromFactCall { get; set; }

    internal Locale UserLocale { get; set; }

    internal string UserEmail { get; set; }

    internal string AuthenticationToken { get; set; }

    internal ConcurrentDictionary<string, string> CurrentRequestHeaders;

    /// <summary>
    /// True once the header dictionary exists, which the constructor ensures.
    /// </summary>
    internal bool IsReadyToCallApi => CurrentRequestHeaders != null;

    private bool _logInDialogOpen;

    private static readonly ILog Commonlogger = LogManager.GetLogger<Authentication>();

    /// <summary>
    /// The lock is static, so every Authentication instance shares the same lock for the dialog
    /// flag.
    /// </summary>
    private static readonly object LockObject = new object();

    public bool GetLogInDialogOpen
    {
        get
        {
            lock (LockObject)
            {
                return _logInDialogOpen;
            }
        }

        set
        {
            lock (LockObject)
            {
                _logInDialogOpen = value;
            }
        }
    }

    internal CancellationTokenSource ApplicationLevelLogInUserCancellationTokenSource = new CancellationTokenSource();

    /// <summary>
    /// Atomic test-and-set: the caller that flips the flag from false gets true and a new
    /// cancellation source; concurrent callers get false and must not open a dialog.
    /// </summary>
    public bool SetTrueIfFalseLogInDialogOpen()
    {
        lock (LockObject)
        {
            if (!_logInDialogOpen)
            {
                ApplicationLevelLogInUserCancellationTokenSource = new CancellationTokenSource();
                _logInDialogOpen = true;
                return true;
            }

            return false;
        }
    }

    internal Authentication()
    {
        TriggerLoginFromFactCall = true;
        CreateLoginRequestHeaders();
        SetDefaultUserLocale();
    }

    private void CreateLoginRequestHeaders()
    {
        CurrentRequestHeaders = new ConcurrentDictionary<string, string>();
        // These defaults are sent before login and do not depend on UserLocale, which follows the
        // machine culture.
        CurrentRequestHeaders["RalvoNor-Locale"] = "en-US";
        CurrentRequestHeaders["RalvoNor-Timezone"] = "America/New_York";
    }

    internal void SetDefaultUserLocale()
    {
        UserLocale = new Locale()
        {
            Id = CultureInfo.CurrentCulture.IetfLanguageTag,
            Name = CultureInfo.CurrentCulture.EnglishName
        };
    }

    internal void AuthenticateUser(string email, string authToken)
    {
        // If either value is blank nothing changes, so the user stays unauthenticated.
        if (!string.IsNullOrWhiteSpace(authToken) && !string.IsNullOrWhiteSpace(email))
        {
            AuthenticationToken = authToken;
            CurrentRequestHeaders["Token"] = authToken;
            UserEmail = email;
            AddIn.GetRalvoNorApplication().UpdateRegistryKey(Resources.UserAuthEmailRegistryKey, email);
            AddIn.GetRalvoNorApplication()
                .UpdateRegistryKey(Resources.UserAuthTokenRegistryKey, AuthenticationToken);
            UserIsAuthenticated = true;
        }
    }

    internal void DeAuthenticateUser()
    {
        AddIn.GetRalvoNorApplication().DeleteRegistryKey(Resources.UserAuthTokenRegistryKey);
        AddIn.GetRalvoNorApplication().DeleteRegistryKey(Resources.UserAuthEmailRegistryKey);
        UserIsAuthenticated = false;
        AuthenticationToken = null;
        // Removing the Token header stops later requests from carrying the old token; the locale
        // and timezone headers stay.
        CurrentRequestHeaders.TryRemove("Token", out _);
    }
}
