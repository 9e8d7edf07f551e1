/*
 * Shows a ribbon window that only loads its XAML-defined content and applies the green ribbon
 * color scheme.
 */
namespace VelviBex.ProjectManagement.View {
    using Divelements.SandRibbon;

    /// <summary>
    /// Interaction logic for ServerMismatch.xaml
    /// </summary>
    public partial class ServerMismatch : RibbonWindow
    {
        public ServerMismatch()
        {
            this.InitializeComponent();

            Ribbon.SetColorScheme(this, RibbonColorScheme.Green);
        }
    }
}
