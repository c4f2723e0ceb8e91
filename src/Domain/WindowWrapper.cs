/*
 * Exposes a raw window handle as an IWin32Window, for example to serve as the owner of a WinForms
 * dialog.
 */
using System;
using System.Windows.Forms;

namespace RalvoNor.Addin.Excel.Domain;

internal class WindowWrapper : IWin32Window
{
    public WindowWrapper(IntPtr handle)
    {
        Handle = handle;
    }

    public IntPtr Handle { get; private set; }
}
