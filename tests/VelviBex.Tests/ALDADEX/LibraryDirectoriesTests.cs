namespace VelviBex.Tests.ALDADEX
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using global::HEL;
    using global::Utils.IO;
    using global::Utils.Localisation;
    using Xunit;

    /// <summary>
    /// The element library shipped beside the program, as VectorElementsManager and
    /// HomeDrawingViewModel find it and as App's XmlStringProvider names its phrases.
    /// </summary>
    public class LibraryDirectoriesTests
    {
        [Fact]
        public void ListsTheShippedElementsWhoseSubElementFilesExist()
        {
            var list = LibraryDirectories.VectorElementsFlatListForResourcesOnly;

            Assert.Contains(list, d => d.Path == "Elements\\NOP.xml");
            foreach (ResourceDescriptor descriptor in list)
            {
                XDocument element;
                using (Stream stream = descriptor.GetStream())
                    element = XDocument.Load(stream);
                Assert.Equal("VectorElement", element.Root.Name.LocalName);
                foreach (XElement vse in element.Root.Descendants("VisualsInVSELibRelativePath"))
                    descriptor.RootClone(vse.Value).GetStream().Dispose();
            }
        }

        [Fact]
        public void SpecialElementsLoadInVelviBexFormAndAreNotListed()
        {
            foreach (string name in new[] { "Pencil", "Description", "Display" })
            {
                var descriptor = new ResourceDescriptor("VectorElements\\" + name + ".xml", ResourceLookupType.File, "", @"Resources\Library", null, false);
                descriptor.GetStream().Dispose();
                Assert.DoesNotContain(LibraryDirectories.VectorElementsFlatListForResourcesOnly, d => d.Path.EndsWith(name + ".xml"));
            }
        }

        [Fact]
        public void EveryPhraseIdInTheLibraryHasAPhraseInXmlLocalStrings()
        {
            XmlStringProvider.Initialize(typeof(LibraryDirectories).Assembly, "HEL.XmlLocalStrings", CultureInfo.InvariantCulture);
            var files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, LibraryDirectories.LibraryRootDir), "*.xml", SearchOption.AllDirectories);
            var ids = files.SelectMany(f => XDocument.Load(f).Descendants("DefaultPhrase")).Select(p => p.Parent.Element("Id").Value).ToList();

            Assert.NotEmpty(ids);
            Assert.All(ids, id => Assert.True(XmlStringProvider.HasPhraseForId(id), id));
            Assert.Equal("NOP", new XmlLocalString { Id = "NOP.Name", DefaultPhrase = "x" }.Phrase);
        }
    }
}
