/*
 * Round-trips projects through the project XML and checks, field by field, which values come back
 * as written and which are normalised, padded, defaulted or dropped. SampleProject builds one
 * project holding a header, a floor, a vector element with a memory cell and a connection, a cell
 * display, a mobile display and a user setting; the elements point at each other through object
 * ids. One test edits the serialized XML to simulate older or hand-edited files before reading,
 * and another round-trips the user-settings backup on its own.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using VelviBex.IL;
using WELLERO.Model;
using Xunit;

namespace VelviBex.Tests.VelviBex
{
    /// <summary>
    /// The project XML ("prjx") as HomerProjectXmlSerializer writes it and
    /// HomerProjectXmlDeserializer reads it. Rooms are left out: their vertices are WPF Points.
    /// </summary>
    public class ProjectDataXmlTests
    {
        /// <summary>
        /// Shared sample reused by the user-settings test; the owner becomes FirstName, and callers
        /// pass a Guid-based owner so each run's project differs.
        /// </summary>
        internal static HomerProjectDTO SampleProject(string owner)
        {
            var project = new HomerProjectDTO();
            project.HeaderDTO.FirstName = owner;
            project.HeaderDTO.City = "Lyon";
            project.HeaderDTO.Country = 0x0123;
            project.HeaderDTO.Latitude = 45.75f;
            // Only three bytes are set; reading pads SystemId with zeros to twelve.
            project.HeaderDTO.SystemId = new byte[] { 1, 2, 3 };
            project.HeaderDTO.User1Phone.Name = "Anna";
            project.HeaderDTO.User1Phone.Number = "0049301234";
            project.HeaderDTO.Notes.Add(new HomerNoteDTO { Date = "2024-01-02", Text = "boiler" });
            // This note has no text and is not read back, leaving "boiler" as the single note.
            project.HeaderDTO.Notes.Add(new HomerNoteDTO { Date = "2024-01-03" });
            var zones = TimeZoneInfo.GetSystemTimeZones();
            // The second system zone is taken when there is more than one, otherwise the local
            // zone; the round trip compares only its Id.
            project.HeaderDTO.UTCZone = zones.Count > 1 ? zones[1] : TimeZoneInfo.Local;

            // IsVisibleOnRemoteControl is set to false so that reading it back differs from the
            // true that reading yields when the element is missing.
            var floor = new HomerFloorDTO { Name = "Ground", IsVisibleOnRemoteControl = false };
            floor.StandardRomObjectPropertiesDTO.Class = 256;
            floor.StandardRomObjectPropertiesDTO.ObjectId = 3;
            project.RomElementDTOs.Add(3, floor);

            // The file name is given capitalised; reading returns it lower-case ("lamp").
            var lamp = new HomerVectorElementDTO { VEFileName = "Lamp" };
            lamp.StandardRomObjectPropertiesDTO.Protocol = VEProtocol.ZWave;
            lamp.StandardRomObjectPropertiesDTO.Class = 12;
            lamp.StandardRomObjectPropertiesDTO.ObjectId = 300;
            lamp.StandardRomObjectPropertiesDTO.ParentId = 3;
            // A negative position checks that PosX survives the round trip as a signed short.
            lamp.StandardRomObjectPropertiesDTO.PosX = -40;
            lamp.StandardRomObjectPropertiesDTO.Preset = 2;
            lamp.StandardRomObjectPropertiesDTO.NodeID = 17;
            lamp.MemCells.Add(new MemCellDTO { CellName = "Switch", CellValue = "1" });
            lamp.Connections.Add(new ConnectionDTO { SourceCellName = "Switch", TargetObjectId = 3, TargetCellName = "LightOff" });
            project.RomElementDTOs.Add(300, lamp);

            // The font size 30 written here is read back as 12.
            var display = new HomerMemCellInVEPropertiesDTO { MemCellName = "Switch", TextBeforeValue = "T=", TextAfterValue = "C", TextFontSize = 30 };
            display.StandardRomObjectPropertiesDTO.Class = 258;
            display.StandardRomObjectPropertiesDTO.ObjectId = 2050;
            display.StandardRomObjectPropertiesDTO.ParentId = 300;
            display.StandardRomObjectPropertiesDTO.NodeID = 0;
            project.RomElementDTOs.Add(2050, display);

            var mobile = new HomerMobileDisplayDTO { DescriptionText = "Panel", RowCount = 2, ColumnCount = 3 };
            mobile.StandardRomObjectPropertiesDTO.Class = 261;
            mobile.StandardRomObjectPropertiesDTO.ObjectId = 310;
            mobile.StandardRomObjectPropertiesDTO.NodeID = 0;
            mobile.CellDescriptions = new System.Collections.Generic.Dictionary<int, string> { { 4, "Hall" } };
            // Slot 4 points at the lamp, slot 5 at id 999, which is no element of the project;
            // only the slot-4 entry is read back.
            mobile.AttachedVeObjectIds = new System.Collections.Generic.Dictionary<int, int> { { 4, 300 }, { 5, 999 } };
            project.RomElementDTOs.Add(310, mobile);

            project.UserSettingsDto = new UserSettingsDTO();
            // The user setting refers to the lamp by object id 300 and name and holds one cell.
            var setting = new UserSettingDTO { ObjectId = 300, VectorElementName = "Lamp" };
            setting.Settings.Add(new MemCellDTO { CellName = "Level", CellValue = "40" });
            project.UserSettingsDto.UserSettings.Add(setting);
            return project;
        }

        [Fact]
        public void ProjectSavedAsXmlIsReadBackWithTheSameContent()
        {
            HomerProjectDTO saved = SampleProject("Round" + Guid.NewGuid().ToString("N"));
            XDocument doc = new HomerProjectXmlSerializer().SerializeHomerProject(saved);
            // The document is turned into text and parsed again, so only what the XML text holds
            // reaches the reader.
            HomerProjectDTO read = new HomerProjectXmlDeserializer().DeserializeHomerProject(XDocument.Parse(doc.ToString()));

            HomerRomHeaderDTO h = read.HeaderDTO;
            Assert.Equal(saved.HeaderDTO.FirstName, h.FirstName);
            Assert.Equal(0x0123, h.Country);
            Assert.Equal(45.75f, h.Latitude);
            Assert.Equal(new byte[] { 1, 2, 3, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, h.SystemId);
            Assert.Equal("0049301234", h.User1Phone.Number);
            // SecurityPhone was never set, yet it is read back with the name "SecurityPhone".
            Assert.Equal("SecurityPhone", h.SecurityPhone.Name);
            Assert.Equal("boiler", Assert.Single(h.Notes).Text);
            Assert.Equal(saved.HeaderDTO.UTCZone.Id, h.UTCZone.Id);
            // VersionMajor comes from HomerVersioning.Version, not from the saved header.
            Assert.Equal((byte)HomerVersioning.Version.Major, h.VersionMajor);

            // Elements were added as 3, 300, 2050, 310 but come back ordered by id.
            Assert.Equal(new[] { 3, 300, 310, 2050 }, read.RomElementDTOs.Keys.ToArray());
            var floor = (HomerFloorDTO)read.RomElementDTOs[3];
            Assert.Equal("Ground", floor.Name);
            Assert.False(floor.IsVisibleOnRemoteControl);

            var lamp = (HomerVectorElementDTO)read.RomElementDTOs[300];
            Assert.Equal("lamp", lamp.VEFileName);
            Assert.Equal(VEProtocol.ZWave, lamp.StandardRomObjectPropertiesDTO.Protocol);
            Assert.Equal((short)-40, lamp.StandardRomObjectPropertiesDTO.PosX);
            Assert.Equal((short)2, lamp.StandardRomObjectPropertiesDTO.Preset);
            Assert.Equal(17, lamp.StandardRomObjectPropertiesDTO.NodeID);
            Assert.Equal("1", Assert.Single(lamp.MemCells).CellValue);
            ConnectionDTO connection = Assert.Single(lamp.Connections);
            Assert.Equal(("Switch", 3, "LightOff"), (connection.SourceCellName, connection.TargetObjectId, connection.TargetCellName));

            var display = (HomerMemCellInVEPropertiesDTO)read.RomElementDTOs[2050];
            Assert.Equal(300, display.StandardRomObjectPropertiesDTO.ParentId);
            Assert.Equal(("T=", "C"), (display.TextBeforeValue, display.TextAfterValue));
            // Written as 30 in SampleProject, the font size is read back as 12.
            Assert.Equal(12, display.TextFontSize);

            var mobile = (HomerMobileDisplayDTO)read.RomElementDTOs[310];
            Assert.Equal("Hall", mobile.CellDescriptions[4]);
            // Of the two attached slots only the one pointing at element 300 remains.
            Assert.Equal(300, Assert.Single(mobile.AttachedVeObjectIds).Value);

            UserSettingDTO setting = Assert.Single(read.UserSettingsDto.UserSettings);
            Assert.Equal((300, "Lamp", "40"), (setting.ObjectId, setting.VectorElementName, setting.Settings[0].CellValue));

            // Another project whose text joins to the same characters is read as itself.
            lamp = (HomerVectorElementDTO)saved.RomElementDTOs[300];
            // With PosY 12 the lamp's PosX and PosY are -40 and 12; the next project has -401 and
            // 2, and both pairs join to "-4012", so reading the first must not decide what the
            // second returns.
            lamp.StandardRomObjectPropertiesDTO.PosY = 12;
            new HomerProjectXmlDeserializer().DeserializeHomerProject(new HomerProjectXmlSerializer().SerializeHomerProject(saved));
            (lamp.StandardRomObjectPropertiesDTO.PosX, lamp.StandardRomObjectPropertiesDTO.PosY) = (-401, 2);
            read = new HomerProjectXmlDeserializer().DeserializeHomerProject(new HomerProjectXmlSerializer().SerializeHomerProject(saved));
            // The second project must keep its own PosX of -401.
            Assert.Equal((short)-401, read.RomElementDTOs[300].StandardRomObjectPropertiesDTO.PosX);
        }

        [Fact]
        public void ReaderNormalisesPhonesAndDefaultsAndKeepsOldFilesReadable()
        {
            XDocument doc = new HomerProjectXmlSerializer().SerializeHomerProject(SampleProject("Old" + Guid.NewGuid().ToString("N")));
            // A number with parentheses is read back as empty.
            doc.Root.XPathSelectElement("./Header/User2Phone/PhoneNr").Value = "+49 (30) 12";
            // "+49 30-12.34" becomes "0049301234": the plus turns into 00 and the space, dash and
            // dot are dropped.
            doc.Root.XPathSelectElement("./Header/User3Phone/PhoneNr").Value = "+49 30-12.34";
            // Without VersionRevision the revision reads as 0 and the rest of the file still
            // loads.
            doc.Root.XPathSelectElement("./Header/VersionRevision").Remove();
            // Without IsVisibleOnRemoteControl the floor becomes visible (true).
            doc.Root.XPathSelectElement("./ProjectElements/Floor/IsVisibleOnRemoteControl").Remove();
            // An empty NodeID is read as null rather than failing to parse.
            doc.Root.XPathSelectElement("./ProjectElements/VectorElement/StandardRomObjectProperties/NodeID").Value = "";

            HomerProjectDTO read = new HomerProjectXmlDeserializer().DeserializeHomerProject(doc);

            Assert.Equal("", read.HeaderDTO.User2Phone.Number);
            Assert.Equal("0049301234", read.HeaderDTO.User3Phone.Number);
            Assert.Equal(0, HomerProjectXmlDeserializer.GetVersionRevision(doc));
            Assert.True(((HomerFloorDTO)read.RomElementDTOs[3]).IsVisibleOnRemoteControl);
            Assert.Null(read.RomElementDTOs[300].StandardRomObjectPropertiesDTO.NodeID);
        }

        [Fact]
        public void UserSettingsBackupIsReadBackAndSettingsWithoutCellsAreDropped()
        {
            var settings = ProjectDataXmlTests.SampleProject("x").UserSettingsDto;
            // A setting with no cells is added so the test can show it is dropped on reading.
            settings.UserSettings.Add(new UserSettingDTO { ObjectId = 301, VectorElementName = "Empty" });

            XDocument doc = new UserSettingsXmlSerializer().SerializeUserSettings(settings);
            // The backup goes through text and back, as with the project XML.
            UserSettingsDTO read = new UserSettingsXmlDeserializer().DeserializeUserSettings(XDocument.Parse(doc.ToString()));

            UserSettingDTO setting = Assert.Single(read.UserSettings);
            Assert.Equal((300, "Lamp"), (setting.ObjectId, setting.VectorElementName));
            Assert.Equal(("Level", "40"), (setting.Settings[0].CellName, setting.Settings[0].CellValue));
        }
    }
}
