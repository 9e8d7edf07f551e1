using System.Windows;
using Divelements.SandRibbon;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// A message with a title and an OK button, centred on its owner.
    /// </summary>
    public partial class SimpleText : RibbonWindow
    {
        public SimpleText(string title, string text, Window owner)
        {
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Silver);
            Title = title;
            content.Text = text;
            Owner = owner;
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
