using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ExcelDna.Integration.CustomUI;
using Microsoft.Office.Interop.Excel;
using RalvoNor.Addin.Excel.ApiClient;
using RalvoNor.Addin.Excel.Domain;
using RalvoNor.Addin.Excel.Properties;

namespace RalvoNor.Addin.Excel.UI
{
    /// <summary>
    /// The add-in's ribbon tab. Excel-DNA loads it and calls OnLoad; Excel then asks the callbacks
    /// for each button's label, tip, image and state, and calls OnAction when one is pressed.
    /// </summary>
    [ComVisible(true)]
    public class MyRibbon : ExcelRibbon
    {
        /// <summary>
        /// Set only by OnLoad, so it is null until Excel has loaded the ribbon; RefreshRibbon
        /// relies on the null check.
        /// </summary>
        internal static IRibbonUI RalvoNorRibbonUi { get; private set; }

        /// <summary>
        /// Asks Excel to read every label and state again, e.g. Log In / Sign Out after a sign-in.
        /// </summary>
        internal static void RefreshRibbon()
        {
            RalvoNorRibbonUi?.Invalidate();
        }

        public override string GetCustomUI(string ribbonId)
        {
            // Every button names the same callbacks, which switch on the control id. A new id
            // needs a case in each of them, or it gets the default label, tip and image.
            const string button = @"<button id=""{0}"" size=""large"" getLabel=""GetLabel"" getSupertip=""GetSupertip"" getImage=""GetImage"" getEnabled=""GetEnabled"" getVisible=""GetVisible"" onAction=""OnAction"" />";
            string Buttons(params string[] ids) => string.Concat(System.Array.ConvertAll(ids, id => string.Format(button, id)));
            // Excel resolves onLoad and the get/onAction callbacks by method name, so renaming any
            // of those public methods unbinds it from this XML.
            return @"<customUI xmlns=""http://schemas.microsoft.com/office/2009/07/customui"" onLoad=""OnLoad""><ribbon><tabs>" +
                   @"<tab id=""RalvoNorTab"" getLabel=""GetLabel"">" +
                   @"<group id=""Account"" getLabel=""GetLabel"">" + Buttons("LogIn", "Refresh", "SaveReport", "Update") + "</group>" +
                   @"<group id=""Help"" getLabel=""GetLabel"">" + Buttons("About", "ViewSendLog", "HelpCenter", "HelpDocs", "ContactSupport") + "</group>" +
                   "</tab></tabs></ribbon></customUI>";
        }

        public void OnLoad(IRibbonUI ribbonUi)
        {
            RalvoNorRibbonUi = ribbonUi;
        }

        public string GetLabel(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "RalvoNorTab":
                    // The tab's label is also read through GetLabel; the groups Account and Help
                    // have no case and fall to the default.
                    return AddIn.GetRalvoNorApplication().IsExperimentalRelease ? Resources.TabNameExperimentalSuffix : Resources.TabNameUpperCase;
                case "LogIn":
                    // The label is read again only after RefreshRibbon, so sign-in and sign-out
                    // must call it for Log In / Sign Out to flip.
                    return AddIn.GetRalvoNorApplication().UserAuthentication.UserIsAuthenticated ? Resources.RibbonLogOutLabel : Resources.RibbonLogInLabel;
                case "Refresh":
                    return Resources.RibbonRefreshLabel;
                case "SaveReport":
                    return Resources.SaveReportLabel;
                case "Update":
                    return Resources.RibbonUpdateLabel;
                case "About":
                    return Resources.RibbonAboutLabel;
                case "ViewSendLog":
                    return Resources.RibbonViewSendLogLabel;
                case "HelpCenter":
                    return Resources.RibbonHelpCenterLabel;
                case "HelpDocs":
                    return Resources.RibbonHelpDocsLabel;
                case "ContactSupport":
                    return Resources.RibbonContactSupportLabel;
                default:
                    return Resources.TabNameLowerCase;
            }
        }

        public string GetSupertip(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "LogIn":
                    return Resources.RibbonLogInSuperTip;
                case "Refresh":
                    return Resources.RibbonRefreshSuperTip;
                case "SaveReport":
                    return Resources.SaveReportSuperTip;
                case "Update":
                    return Resources.RibbonUpdateSuperTip;
                case "About":
                // About and ViewSendLog share one tip and, in GetImage, one image.
                case "ViewSendLog":
                    return Resources.RibbonAboutSuperTip;
                case "HelpCenter":
                    return Resources.RibbonHelpCenterSuperTip;
                case "HelpDocs":
                    return Resources.RibbonHelpDocsSuperTip;
                // ContactSupport and any id not listed above get this tip.
                default:
                    return Resources.RibbonContactSupportSuperTip;
            }
        }

        public Bitmap GetImage(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "LogIn":
                    return Resources.login;
                case "Refresh":
                    return Resources.refresh;
                case "SaveReport":
                    return Resources.savereport;
                case "Update":
                    return Resources.update;
                case "About":
                case "ViewSendLog":
                    return Resources.about;
                case "HelpCenter":
                case "HelpDocs":
                    return Resources.help;
                default:
                    return Resources.contactus;
            }
        }

        /// <summary>
        /// Recalculate waits while any workbook is refreshing.
        /// </summary>
        public bool GetEnabled(IRibbonControl control)
        {
            // Excel caches this state, so the ribbon has to be invalidated when a refresh starts
            // and ends for the button to follow it.
            return control.Id != "Refresh" || !AddIn.GetRalvoNorApplication().RefreshingReports.ApplicationIsRefreshing();
        }

        /// <summary>
        /// Update shows only once the server has offered a newer add-in.
        /// </summary>
        public bool GetVisible(IRibbonControl control)
        {
            return control.Id != "Update" || AddIn.GetRalvoNorApplication().AddinUpdateAvailable;
        }

        public void OnAction(IRibbonControl control)
        {
            var application = AddIn.GetRalvoNorApplication();
            switch (control.Id)
            {
                // The guarded case has to come before the plain LogIn case; the other order makes
                // it unreachable, which the compiler rejects.
                case "LogIn" when application.UserAuthentication.UserIsAuthenticated:
                    application.LogOut();
                    break;
                case "LogIn":
                    application.LogInOutProcess(new ApiProcess(application, AddIn.GetActiveWorkbook()));
                    break;
                case "Refresh":
                    // Refresh runs only under automatic calculation; in any other mode the user
                    // gets a warning and nothing is refreshed.
                    if (AddIn.ExcelApplication.Calculation != XlCalculation.xlCalculationAutomatic)
                    {
                        MessageBox.Show(new WindowWrapper(application.CurrentExcelWindowHwnd), Resources.RefreshingBookWarningMessage,
                            Resources.RefreshingBookWarningTitle, MessageBoxButtons.OK);
                        break;
                    }
                    application.RefreshAllFunctions(new ApiProcess(application, AddIn.GetActiveWorkbook()));
                    break;
                case "SaveReport":
                    application.SaveReport();
                    break;
                case "Update":
                    // The result is discarded, so OnAction returns without waiting for the update.
                    _ = application.UpdateAddIn(AddIn.GetActiveWorkbook().Name);
                    break;
                case "About":
                    ShowAbout();
                    break;
                case "ViewSendLog":
                    ShowSystemLog();
                    break;
                case "HelpCenter":
                    Process.Start(ApiRequestSettings.HelpCenterLink);
                    break;
                case "HelpDocs":
                    Process.Start(ApiRequestSettings.HelpFilesLink);
                    break;
                case "ContactSupport":
                    Process.Start("mailto:" + application.SupportEmailAddress + "?subject=" + Resources.ContactSupportEmailSubject);
                    break;
            }
        }

        private static void ShowAbout()
        {
            new GenericWindow.GenericWindow().StartGenericWindowForAbout();
        }

        private static void ShowSystemLog()
        {
            new GenericWindow.GenericWindow().StartGenericWindowForSystemLog();
        }
    }
}
