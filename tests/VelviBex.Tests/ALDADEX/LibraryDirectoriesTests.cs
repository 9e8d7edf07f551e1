namespace VelviBex.Tests.ALDADEX
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using global::HEL;
    using global::Utils.IO;
    using global::Utils.Localisation;
    using global::VelviBex.AddModule.DataObjects;
    using global::WELLERO.Helpers;
    using global::WELLERO.Model;
    using Xunit;

    /// <summary>
    /// The element library shipped beside the program, as VectorElementsManager and
    /// HomeDrawingViewModel find it and as App's XmlStringProvider names its phrases.
    /// </summary>
    public class LibraryDirectoriesTests
    {
        /// <summary>One element definition file, read through its descriptor.</summary>
        internal static XElement LoadElement(ResourceDescriptor descriptor)
        {
            using (Stream stream = descriptor.GetStream())
                return XElement.Load(stream);
        }

        [Fact]
        public void ListsTheShippedElementsWhoseSubElementFilesExist()
        {
            var list = LibraryDirectories.VectorElementsFlatListForResourcesOnly;

            Assert.Contains(list, d => d.Path == "Elements\\NOP.xml");
            foreach (ResourceDescriptor descriptor in list)
            {
                XElement element = LoadElement(descriptor);
                Assert.Equal("VectorElement", element.Name.LocalName);
                foreach (XElement vse in element.Descendants("VisualsInVSELibRelativePath"))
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

        /// <summary>
        /// The context menus' paths each find a shipped element: EnOcean with its ID and RORG cells,
        /// an RF unit whose class the Homer wizard casts to a byte, a ZWIR module and gateway in
        /// ZwirDevice's class ranges, a Homer element (the mobile grid's protocol) with a RAM cell
        /// and a user ROM cell that have an editor and may be displayed; the elements the wizards
        /// look up stand in AddModuleVEs' categories, and every cell holds a full value under the
        /// Id of its position, as GetROMCell and the connector read it.
        /// </summary>
        [Fact]
        public void ShippedElementsReachEveryRegistrationAndCellPath()
        {
            var elements = LibraryDirectories.VectorElementsFlatListForResourcesOnly.Select(LoadElement).ToList();
            XElement Single(string protocol, string filter) => elements.Single(e => e.Element("Protocol").Value == protocol && (filter == null || e.Element("FilterCategory").Value == filter));
            IEnumerable<XElement> Cells(XElement e, string list) => e.Element(list).Elements("MEMCellData");
            bool Editable(XElement c) => (string)c.Element("MemCellValueEditor") is string editor && editor != "None" && (bool?)c.Element("IsDisplayable") == true;

            foreach (XElement list in elements.SelectMany(e => new[] { e.Element("ROMCells"), e.Element("RAMCells") }))
                foreach (var (cell, position) in list.Elements("MEMCellData").Select((c, i) => (c, i)))
                {
                    Assert.Equal(position, (int)cell.Element("Id"));
                    Assert.Equal(MemCellHelper.CalcMemCellSizeInBytes(Enum.Parse<MEMCellSize>(cell.Element("CellSize").Value)), Convert.FromBase64String(cell.Element("Value").Value).Length);
                }

            XElement enOcean = Single("EnOcean", null), homer = Single("Homer", null), zwirModule = Single("ZWIR", "Others"), zwirGateway = Single("ZWIR", "Drivers");
            Assert.Equal(new[] { "DWord", "Byte" }, Cells(enOcean, "ROMCells").Skip(10).Take(2).Select(c => c.Element("CellSize").Value));
            Assert.InRange((int)Single("RF", "RFUnits").Element("Class"), 1, 255);
            Assert.Equal(ZwirDevice.ZwirType.Module, ZwirDevice.WhichType((int)zwirModule.Element("Class")));
            Assert.True(Cells(zwirModule, "ROMCells").Count() > 17);
            Assert.Equal(ZwirDevice.ZwirType.GatewayUSB, ZwirDevice.WhichType((int)zwirGateway.Element("Class")));
            Assert.Contains(Cells(homer, "RAMCells"), Editable);
            Assert.Contains(Cells(homer, "ROMCells").Skip(9), Editable);
            Assert.All(new[] { enOcean, homer, zwirModule, zwirGateway }, e => Assert.Contains(e.Element("StructuralCategory").Value, new[] { "PLC", "Firewall", "Displays", "Controller", "CSV", "Repeater" }));
        }
    }
}
