using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Divelements.SandRibbon;
using VelviBex.ProjectManagement.Model;
using VelviBex.ProjectManagement.View;
using VelviBex.ProjectManagement.ViewModel;
using VelviBex.Versioning;
using MessageBox = System.Windows.MessageBox;

namespace VelviBex.ProjectManagement.View
{
    /// <summary>
    /// Interaction logic for BrowseSamples.xaml
    /// </summary>
    public partial class BrowseSamples : RibbonWindow
    {
        /// <summary>
        /// Stays null until the samples folder has been found; while the folder is missing, every
        /// read of AvailableSamples scans again and returns null.
        /// </summary>
        private List<string> cacheSamples = null;

        /// <summary>
        /// Creates an instance of the dialog for browsing the available samples.
        /// </summary>
        public BrowseSamples()
            : base()
        {
            this.InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Black);
            // The XAML binds the list's ItemsSource to AvailableSamples, so that path must resolve
            // on this window.
            DataContext = this;
        }

        private void BuildSamplesList()
        {
            // The list is built once; samples added to the folder after that are not shown while
            // the window is open.
            if (cacheSamples != null) return;

            // Samples are read from a folder named ProjectModel.DefaultPCBSolutionName next to the
            // running assembly, not from the working directory.
            string samplesFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ProjectModel.DefaultPCBSolutionName);
            if (Directory.Exists(samplesFolder))
            {
                cacheSamples = new List<string>();
                var files = Directory.GetFiles(samplesFolder, "*" + ProjectModel.ProjectFileExtension);
                // Only the file names without extension are kept; CopySampleToDrafts receives
                // these names.
                foreach (string x in files) cacheSamples.Add(Path.GetFileNameWithoutExtension(x));
            }
        }

        /// <summary>
        /// Lista dos exemplos disponíveis na pasta do programa
        /// </summary>
        public List<string> AvailableSamples
        {
            get
            {
                BuildSamplesList();
                return cacheSamples;
            }
        }

        /// <summary>
        /// Método que copia os exemplos selecionados para a pasta de drafts e fecha a janela
        /// </summary>
        void OkBtnClick(object sender, RoutedEventArgs e)
        {
            // The items are strings because ItemsSource is a List<string>, so the cast holds.
            var selected = samplesList.SelectedItems.Cast<string>();
            // Copies run one after another; if one throws, the earlier copies stay done and the
            // window stays open.
            foreach (string x in selected) ProjectLoader.Instance.CopySampleToDrafts(x, true);
            // WPF throws on setting DialogResult unless the window was opened with ShowDialog.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Método que fecha a janela
        /// </summary>
        void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
