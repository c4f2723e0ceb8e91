/*
 * Code-behind for the About view, whose constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

using RalvoNor.Addin.Excel.UI.About.ViewModel;

namespace RalvoNor.Addin.Excel.UI.About
{
    internal partial class AboutUserControl : UserControl
    {
        public AboutUserControl()
        {
            InitializeComponent();
        }
    }
}
