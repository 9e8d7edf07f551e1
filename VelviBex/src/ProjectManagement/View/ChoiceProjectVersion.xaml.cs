/*
 * Shows the installed and the on-disk project versions as two choices, filled in when the window
 * loads from properties the caller sets before showing it. OK stores which choice was checked in
 * SelectedVersion and closes with true, so the caller should read SelectedVersion only after
 * ShowDialog returned true.
 */
using System;
using System.Windows;
using Divelements.SandRibbon;

namespace VelviBex.ProjectManagement.View
{
    /// <summary>
    /// Lets the user choose between the project version in the installation and the one on disk
    /// (or its work copy); OK closes with true and SelectedVersion tells the choice.
    /// </summary>
    public partial class ChoiceProjectVersion : RibbonWindow
    {
        public enum Selected
        {
            fromInstalation,
            fromDisc
        }

        public ChoiceProjectVersion()
        {
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Blue);
            // The labels are filled on Loaded, not in the constructor, because the constructor
            // takes no arguments and the version properties can only be set after it has run.
            Loaded += new RoutedEventHandler(ChoiceProjectVersion_Loaded);
        }

        public DateTime DiscVersionDateText { get; set; }
        public string DiscVersionText { get; set; }
        public bool IsWorkFile { get; set; }
        public DateTime InstalationVersionDateText { get; set; }
        public string InstalationVersionText { get; set; }
        public Selected SelectedVersion { get; set; }

        void ChoiceProjectVersion_Loaded(object sender, RoutedEventArgs e)
        {
            fromInstalation.Content = string.Format("Installation: version {0}, {1}", InstalationVersionText, InstalationVersionDateText);
            // IsWorkFile changes only the label text; choosing this entry still yields
            // Selected.fromDisc.
            fromDisc.Content = string.Format("{0}: version {1}, {2}", IsWorkFile ? "Work copy" : "Disk", DiscVersionText, DiscVersionDateText);
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so anything but an explicit true (unchecked or null)
            // falls back to the installation version.
            SelectedVersion = fromDisc.IsChecked == true ? Selected.fromDisc : Selected.fromInstalation;
            DialogResult = true;
            Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
