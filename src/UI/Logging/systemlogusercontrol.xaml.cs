/*
 * Code-behind for the system log view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace RalvoNor.Addin.Excel.UI.Logging
{
    public partial class SystemLogUserControl
    {
        public SystemLogUserControl()
        {
            InitializeComponent();
        }
    }
}
