// Stand-in for Excel: the command line that plays the user at Excel with the add-in loaded.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace ExcelStandIn
{
    public static class Program
    {
        private const string Usage = @"Excel stand-in. Commands run in order:
  install=<folder> [rooturl=<url>]  install the add-in for this user (registry + settings file)
  signin=<email>:<password>         sign in as the add-in's login dialog does (stores the session)
  addin=<path>                      the add-in to load (default: RalvoNor.Addin.Excel.dll beside this program)
  answer=<Yes|No|OK|Cancel>         answer for the next message box
  open=<file>  calc  wait[=<seconds>, default 3]  press=<button id>  ribbon  print  save  saveas=<file>  close";

        internal const string RegistryRoot = @"SOFTWARE\RalvoNor";
        internal const string SettingsFile = "RalvoNorConfigFileName";
        internal const string AddinFolder = "RalvoNorSlaveAddinInstalled";

        public static int Main(string[] args)
        {
            // With no arguments this only prints the usage and ends with 1, while Excel started
            // without arguments still opens.
            if (args.Length == 0)
            {
                Console.WriteLine(Usage);
                return 1;
            }

            ExcelHost host = null;
            var addinPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RalvoNor.Addin.Excel.dll");
            var rootUrl = args.FirstOrDefault(a => a.StartsWith("rooturl="))?.Substring(8);
            ExcelHost Host()
            {
                if (host == null)
                {
                    host = new ExcelHost();
                    host.LoadAddIn(addinPath);
                    Console.WriteLine("add-in loaded: " + host.FunctionNames.Count() + " worksheet functions");
                }
                return host;
            }

            foreach (var arg in args)
            {
                var name = arg.Split('=')[0];
                var value = arg.Contains("=") ? arg.Substring(arg.IndexOf('=') + 1) : null;
                switch (name)
                {
                    case "install":
                        Install(value, addinPath, rootUrl);
                        break;
                    case "rooturl":
                        break;
                    case "signin":
                        SignIn(value.Substring(0, value.IndexOf(':')), value.Substring(value.IndexOf(':') + 1));
                        break;
                    case "addin":
                        addinPath = Path.GetFullPath(value);
                        break;
                    case "answer":
                        MessageBoxes.Answer((DialogResult)Enum.Parse(typeof(DialogResult), value, true));
                        break;
                    case "open":
                        MessageBoxes.Watch();
                        Host().Application.Workbooks.Open(value);
                        break;
                    case "calc":
                        Host().CalculateAll();
                        Host().WaitUntilIdle(TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(1));
                        break;
                    case "wait":
                        var seconds = TimeSpan.FromSeconds(value == null ? 3 : double.Parse(value));
                        Host().WaitUntilIdle(seconds, seconds);
                        break;
                    case "press":
                        MessageBoxes.Watch();
                        try
                        {
                            Console.WriteLine("press " + value + (Host().Press(value) ? "" : ": not available"));
                        }
                        catch (System.Reflection.TargetInvocationException e)
                        {
                            Console.WriteLine("press " + value + " failed: " + e.InnerException);
                        }
                        Host().WaitUntilIdle(TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(1));
                        break;
                    case "ribbon":
                        foreach (var button in Host().RibbonButtons())
                        {
                            Console.WriteLine($"button {button.Id}: \"{button.Label}\"{(button.Enabled ? "" : " disabled")}{(button.Visible ? "" : " hidden")}{(button.Image ? " (image)" : "")}");
                        }
                        break;
                    case "print":
                        Print(Host().Application);
                        break;
                    case "save":
                        Host().Application.ActiveWorkbook.Save();
                        break;
                    case "saveas":
                        Host().Application.ActiveWorkbook.SaveAs(value);
                        break;
                    case "close":
                        Host().Application.ActiveWorkbook.Close();
                        break;
                    // An argument that is none of the commands, a bare file name included, prints
                    // the usage and ends with 1, whereas Excel opens a file name given on its
                    // command line as a workbook.
                    default:
                        Console.WriteLine(Usage);
                        return 1;
                }
            }

            host?.UnloadAddIns();
            return 0;
        }

        /// <summary>What the add-in's installer does: the add-in folder in the registry, the settings file in it.</summary>
        public static void Install(string folder, string addinPath, string rootUrl)
        {
            folder = Path.GetFullPath(folder);
            var target = Path.Combine(folder, AddinFolder);
            Directory.CreateDirectory(target);
            var settings = XDocument.Load(Path.Combine(Path.GetDirectoryName(addinPath), SettingsFile));
            if (rootUrl != null)
            {
                settings.Root.Element("rootUrl").Value = rootUrl;
            }
            settings.Save(Path.Combine(target, SettingsFile));
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryRoot))
            {
                key.SetValue("RalvoNorAddinFolder", folder);
            }
            Console.WriteLine("installed in " + target);
        }

        /// <summary>What the login dialog does on success: the token from login.php stored with the email.</summary>
        public static void SignIn(string email, string password)
        {
            string folder;
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryRoot))
            {
                folder = (string)key.GetValue("RalvoNorAddinFolder");
            }
            var rootUrl = XDocument.Load(Path.Combine(folder, AddinFolder, SettingsFile)).Root.Element("rootUrl").Value.TrimEnd('/');
            var body = new JObject { ["user"] = email, ["password"] = password }.ToString();
            using (var client = new HttpClient())
            {
                var response = client.PostAsync(rootUrl + "/excel/login.php", new StringContent(body, Encoding.UTF8, "application/json")).Result;
                var answer = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                var token = (string)answer["token"];
                if (token == null)
                {
                    Console.WriteLine("sign-in refused: " + answer["error"]);
                    return;
                }
                using (var key = Registry.CurrentUser.CreateSubKey(RegistryRoot))
                {
                    key.SetValue("Email", email);
                    key.SetValue("Auth Token", token);
                }
                Console.WriteLine("signed in as " + email);
            }
        }

        /// <summary>
        /// Writes every filled cell of each open workbook to the console, one tab-separated line
        /// per cell with its formula, value and number format, instead of the page layout Excel
        /// sends to a printer.
        /// </summary>
        private static void Print(Microsoft.Office.Interop.Excel.Application application)
        {
            foreach (Workbook workbook in application.Workbooks)
            foreach (Worksheet sheet in workbook.Worksheets)
            foreach (var entry in sheet.Cells.OrderBy(c => c.Key.Row).ThenBy(c => c.Key.Column))
            {
                var cell = entry.Value;
                if (cell.Value == null && cell.Formula == null)
                {
                    continue;
                }
                Console.WriteLine($"[{workbook.Name}]{sheet.Name}!{CellAddress.ColumnName(entry.Key.Column)}{entry.Key.Row}\t{cell.Formula}\t{Range.Format(cell.Value)}\t{cell.NumberFormat}{(cell.Hyperlink == null ? "" : "\t" + cell.Hyperlink)}");
            }
        }
    }
}
