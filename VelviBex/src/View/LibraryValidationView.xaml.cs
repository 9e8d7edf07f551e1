using System.Windows;
using Divelements.SandRibbon;

namespace VelviBex.View
{
    /// <summary>
    /// Shows the library validation report, which is the window's DataContext.
    /// </summary>
    public partial class LibraryValidationView : RibbonWindow
    {
        public LibraryValidationView()
        {
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Silver);
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
