/*
 * Builds an old-format project by serializing an empty project, setting VersionMajor to 1 and
 * appending elements in the pre-version-2 shape, then reads it with Before2Version set and checks
 * the protocol, node id and parent that reading derives. It also checks how TouchIconsMover turns
 * a panel slot into a pixel offset.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using VelviBex.IL;
using WELLERO.Model;
using Xunit;

namespace VelviBex.Tests.VelviBex
{
    /// <summary>
    /// Reading files of older versions. HomerProjectImporter.ImportProject itself is not run here:
    /// its cell checks go through VEProperties and VSEInVEProperties, which need WPF at run time.
    /// </summary>
    public class ProjectDataImportTests
    {
        [Fact]
        public void FileFromBeforeVersion2TakesTheProtocolFromTheClassNumber()
        {
            XDocument doc = new HomerProjectXmlSerializer().SerializeHomerProject(new HomerProjectDTO());
            doc.Root.XPathSelectElement("./Header/VersionMajor").Value = "1";
            XElement elements = doc.Root.XPathSelectElement("./ProjectElements");
            // Type number 7 with object id 40 is read as Zigbee, with the object id copied into
            // NodeID.
            elements.Add(OldElement("VectorElement", 7, 40, "<Name>sensor</Name>"));
            // Type number 750 with a name starting "enocean" is read as EnOcean; the Guid suffix
            // keeps the name unique.
            elements.Add(OldElement("VectorElement", 750, 41, "<Name>enocean" + Guid.NewGuid().ToString("N") + "</Name>"));
            // ParentObjectId 41 takes the place of the ParentId 3 that OldElement writes into
            // every element.
            elements.Add(OldElement("UserSettingsDisplay", 259, 2060, "<ParentObjectId>41</ParentObjectId>"));

            HomerProjectDTO read = new HomerProjectXmlDeserializer { Before2Version = true }.DeserializeHomerProject(doc);

            StandardRomObjectPropertiesDTO zigbee = read.RomElementDTOs[40].StandardRomObjectPropertiesDTO;
            Assert.Equal((VEProtocol.Zigbee, (object)40), (zigbee.Protocol, zigbee.NodeID));
            Assert.Equal(VEProtocol.EnOcean, read.RomElementDTOs[41].StandardRomObjectPropertiesDTO.Protocol);
            Assert.Equal(41, read.RomElementDTOs[2060].StandardRomObjectPropertiesDTO.ParentId);
            Assert.Equal(1, read.HeaderDTO.VersionMajor);
        }

        /// <summary>
        /// Every element gets ParentId 3, PosX 1, PosY 2, Preset 0 and Tag 0, followed by the extra
        /// child XML.
        /// </summary>
        private static XElement OldElement(string name, int typeNumber, int objectId, string extra)
        {
            return XElement.Parse("<" + name + "><StandardRomObjectProperties><TypeNumber>" + typeNumber + "</TypeNumber><ObjectId>" + objectId
                + "</ObjectId><ParentId>3</ParentId><PosX>1</PosX><PosY>2</PosY><Preset>0</Preset><Tag>0</Tag></StandardRomObjectProperties>" + extra + "</" + name + ">");
        }

        [Fact]
        public void TouchIconsMoverTurnsAPanelSlotIntoAPixelOffset()
        {
            // Built with 3 and 4, slot 6 for object 42 becomes X 100, Y 50 with the id passed
            // through; a zero second argument ends in DivideByZeroException.
            var mover = new HomerProjectImporter.TouchIconsMover(3, 4);
            System.Tuple<int, short, short> moved = mover.preparePositionInformationForObjectID(6, 42);
            Assert.Equal((42, (short)100, (short)50), (moved.Item1, moved.Item2, moved.Item3));
            Assert.Throws<System.DivideByZeroException>(() => new HomerProjectImporter.TouchIconsMover(3, 0).preparePositionInformationForObjectID(1, 1));
        }
    }
}
