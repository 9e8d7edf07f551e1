// Stand-in for the commercial Divelements SandRibbon library: the xmlns URI that ApplicationMainView.xaml uses.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.divelements.co.uk/wpf/sandribbon", "Divelements.SandRibbon")]
