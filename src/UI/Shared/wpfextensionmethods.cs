using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Common.Logging;

namespace RalvoNor.Addin.Excel.UI.Shared
{
    internal static class WpfExtensionMethods
    {
        private static readonly ILog Commonlogger = LogManager.GetLogger(typeof(WpfExtensionMethods));

        /// <summary>
        /// Places the dialog over the host application's window and makes that window its owner;
        /// any failure falls back to centring on screen.
        /// </summary>
        internal static void CentreWindow(this Window childWindow)
        {
            try
            {
                var ownerWindow = (IntPtr)AddIn.ExcelApplication.Hwnd;
                // Setting Owner here, before the window is shown, keeps the dialog above the host
                // window.
                var helper = new WindowInteropHelper(childWindow) { Owner = ownerWindow };

                // The handle and composition target exist only once the window source is
                // initialised, so the position is computed in this handler.
                childWindow.SourceInitialized += (c, e) =>
                {
                    try
                    {
                        NativeCode.GetWindowRect(new HandleRef(childWindow, ownerWindow), out NativeCode.Rect parentWindowPosition);

                        // Windows runs two coordinate systems, one for standard and one for high DPI.
                        // Below we determine the DPI which the dialog box will run under and transform our pixel
                        // co-ordinates into the correct Windows system to make sure we end up where we want to.
                        var width = parentWindowPosition.Right - parentWindowPosition.Left;
                        var startWindowLeftCorner = parentWindowPosition.Left;
                        var height = parentWindowPosition.Bottom - parentWindowPosition.Top;
                        var startWindowTop = parentWindowPosition.Top;

                        // If the main window is on the second monitor to the right
                        // of the first, the left corner comes back as (-7,198) or similar.
                        // It's possible that the left corner of this box could also be
                        // less than zero if the left corner is in a monitor in negative-x territory.

                        var source = HwndSource.FromHwnd(helper.Handle);
                        // Without a composition target there is no device-to-WPF transform, so
                        // WPF's own owner centring is used instead.
                        if (source?.CompositionTarget == null)
                        {
                            childWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            return;
                        }

                        // Converts device pixels to device-independent units; at 150% scaling a
                        // 1500 pixel wide parent becomes 1000 units.
                        var m = source.CompositionTarget.TransformFromDevice;
                        var monitorSpaceBox = m.Transform(new Point(width, height));
                        var monitorSpaceLeftCorner = m.Transform(new Point(startWindowLeftCorner, startWindowTop));

                        childWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                        // Centres horizontally: parent left 100, parent width 1000, dialog width
                        // 700 gives Left = 100 + 150 = 250.
                        childWindow.Left = monitorSpaceLeftCorner.X + (monitorSpaceBox.X - childWindow.Width) / 2.0;
                        childWindow.Top = monitorSpaceLeftCorner.Y + (monitorSpaceBox.Y - childWindow.Height) / 2.0;
                    }
                    catch (Exception ex)
                    {
                        Commonlogger.Error(@"Failed to centre window: " + ex.ExceptionInfo());
                        childWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                };
            }
            catch (Exception ex)
            {
                Commonlogger.Error(@"Failed to centre window: " + ex.ExceptionInfo());
                childWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }
}
