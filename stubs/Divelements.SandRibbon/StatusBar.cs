// Stand-in for the commercial Divelements SandRibbon library: the status bar of a ribbon window.
namespace Divelements.SandRibbon
{
    /// <summary>
    /// The WPF status bar under the ribbon window's name.
    /// </summary>
    public class StatusBar : System.Windows.Controls.Primitives.StatusBar
    {
    }
}
