// Stand-in for the commercial Divelements SandRibbon library: the chrome around a tab header.
using System.Windows.Controls;

namespace Divelements.SandRibbon.Primitives
{
    /// <summary>
    /// The border drawn around a ribbon tab's header text (its Child).
    /// </summary>
    public class RibbonTabStripTabChrome : Border
    {
    }
}
