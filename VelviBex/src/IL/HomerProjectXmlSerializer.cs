/*
 * Turns a HomerProjectDTO into an XML document: SerializeHomerProject writes a Header, a
 * UserSettings and a ProjectElements element under a HomerProject root, in that order. The header
 * is built by a fixed sequence of Store methods, each appending its own children, so their call
 * order is the element order in the output. SerializeElement routes each project element DTO to a
 * writer for its type, and each writer starts with a shared StandardRomObjectProperties block.
 * Registered extensions receive each vector element DTO and its XML element before that element is
 * attached, so they can add children of their own.
 */
using HomerVersioning;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Xml.Linq;
using WELLERO.Helpers;

namespace VelviBex.IL
{
    /// <summary>
    /// One instance keeps the registered extensions and the last built document across calls, so
    /// extensions added once apply to every later SerializeHomerProject call until
    /// RemoveAllExtensions clears them.
    /// </summary>
    public class HomerProjectXmlSerializer
    {
        /// <summary>
        /// Extensions run in the order they were added, and AddExtension checks neither null nor
        /// duplicates, so one extension added twice runs twice per vector element. The field is
        /// created as a List, which the cast in SerializeVectorElement depends on.
        /// </summary>
        private readonly IList<IHomerProjectXmlSerializationExtension> iExtensions = new List<IHomerProjectXmlSerializationExtension>();

        /// <summary>
        /// Public and static, so the root element name can be read without an instance.
        /// </summary>
        public static readonly string RootName = "HomerProject";

        /// <summary>
        /// Each call builds a fresh document and replaces XmlDoc, so a document returned earlier is
        /// not changed by a later call. Only the values of RomElementDTOs are written, in the
        /// dictionary's enumeration order; the integer keys are not written.
        /// </summary>
        public XDocument SerializeHomerProject(HomerProjectDTO project)
        {
            // Assigning XmlDoc here drops any document left from an earlier call before the new
            // one is built.
            XmlDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
            XElement rootElement = new XElement(RootName);
            XElement headerElement =
                              SerializeHeader(project.HeaderDTO);
            XElement deployUserSettingsDataElement = 
                SerializeUserSettings(project.UserSettingsDto);
            XElement romElementsEl =
                                 new XElement("ProjectElements");
            // An element DTO whose type matches none of the writers in SerializeElement leaves no
            // trace in ProjectElements.
            foreach (KeyValuePair<int, HomerRomElementDTOBase> kvp in project.RomElementDTOs)
            {
                // SerializeElement adds whatever it builds straight to romElementsEl, so nothing
                // comes back here.
                SerializeElement(kvp.Value, romElementsEl);
            }

            // The three sections are attached only after all are built, and always in this order:
            // Header, UserSettings, ProjectElements.
            rootElement.Add(headerElement);
            rootElement.Add(deployUserSettingsDataElement);
            rootElement.Add(romElementsEl);

            XmlDoc.Add(rootElement);
            return XmlDoc;
        }

        public void AddExtension(IHomerProjectXmlSerializationExtension extension)
        {
            iExtensions.Add(extension);
        }

        public void RemoveAllExtensions()
        {
            iExtensions.Clear();
        }

        /// <summary>
        /// Holds the document of the most recent SerializeHomerProject call.
        /// </summary>
        private XDocument XmlDoc { get; set; }

        /// <summary>
        /// Each Store call appends to headerElement in turn, so moving a call moves its elements in
        /// the output; version data is written first and comes from HomerVersioning, not from the
        /// DTO.
        /// </summary>
        private XElement SerializeHeader(HomerRomHeaderDTO headerDTO)
        {
            XElement headerElement = new XElement("Header");

            StoreVersionAndLibraryCode(headerElement);
            StoreSystemId(headerElement, headerDTO);
            StoreFirstName(headerElement, headerDTO);
            StoreLastName(headerElement, headerDTO);
            StoreStreet(headerElement, headerDTO);
            StorePostCode(headerElement, headerDTO);
            StoreCity(headerElement, headerDTO);
            StoreCountryIndex(headerElement, headerDTO);
            StoreLongitude(headerElement, headerDTO);
            StoreLatitude(headerElement, headerDTO);
            StoreSecurityPhone(headerElement, headerDTO);
            StoreUser1Phone(headerElement, headerDTO);
            StoreUser2Phone(headerElement, headerDTO);
            StoreUser3Phone(headerElement, headerDTO);
            StoreUser4Phone(headerElement, headerDTO);
            StoreNotes(headerElement, headerDTO);
            StoreUTCTimeZoneHashCode(headerElement, headerDTO);
            StoreIsSummerTimeUsed(headerElement, headerDTO);
            StoreTemperatureUnit(headerElement, headerDTO);
            StoreLengthUnit(headerElement, headerDTO);
            StoreUserEmail(headerElement, headerDTO);
            StoreHomerServerAddress(headerElement, headerDTO);
            StoreInstallerFirstName(headerElement, headerDTO);
            StoreInstallerLastName(headerElement, headerDTO);
            StoreInstallerCompany(headerElement, headerDTO);
            StoreInstallerPhone(headerElement, headerDTO);
            StoreInstallerEmail(headerElement, headerDTO);

            return headerElement;

        }

        /// <summary>
        /// A null settings DTO still yields an empty UserSettings element, so this section is
        /// present in every document.
        /// </summary>
        private XElement SerializeUserSettings(UserSettingsDTO settingsDTO)
        {
            XElement userSettingsElement = new XElement("UserSettings");
            if (settingsDTO != null)
            {
                foreach (UserSettingDTO settingDTO in settingsDTO.UserSettings)
                {
                    SerializeUserSetting(settingDTO, userSettingsElement);
                }
            }
            return userSettingsElement;
        }

        /// <summary>
        /// Writes one UserSetting with ObjectId and VectorElementName as attributes and each memory
        /// cell as a MemCell child with Name and Value elements; these child names differ from the
        /// CellName and CellValue used under VectorElement.
        /// </summary>
        private void SerializeUserSetting(UserSettingDTO settingDTO, XContainer container)
        {
            XElement settingElement = new XElement("UserSetting",
                new XAttribute("ObjectId", settingDTO.ObjectId.ToString()),
                new XAttribute("VectorElementName", settingDTO.VectorElementName));

            foreach (MemCellDTO memCell in settingDTO.Settings)
            {
                XElement memCellDTO = new XElement("MemCell");
                memCellDTO.Add(new XElement("Name", memCell.CellName));
                memCellDTO.Add(new XElement("Value", memCell.CellValue));

                settingElement.Add(memCellDTO);

            }
            container.Add(settingElement);
        }

        /// <summary>
        /// The version numbers are those of HomerVersioning.Version at serialization time, not
        /// anything stored in the project, and the library code is always the fixed text STND.
        /// </summary>
        private void StoreVersionAndLibraryCode(XContainer headerElement)
        {
            headerElement.Add(new XElement("VersionMajor", HomerVersioning.Version.Major));
            headerElement.Add(new XElement("VersionMinor", HomerVersioning.Version.Minor));
            headerElement.Add(new XElement("VersionBuild", HomerVersioning.Version.Build));
            headerElement.Add(new XElement("VersionRevision", HomerVersioning.Version.Revision));
            headerElement.Add(new XElement("LibraryCode", "STND"));
        }

        /// <summary>
        /// Always writes exactly 12 IdByte elements: a shorter id is padded with zeros and a longer
        /// one is cut to its first 12 bytes. A 5-byte id gives its 5 bytes followed by 7 zeros, and
        /// a null id gives 12 zeros.
        /// </summary>
        private void StoreSystemId(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            byte[] systemIdBytes = new byte[12];
            Array.Clear(systemIdBytes, 0, 12);
            if (headerDTO.SystemId != null)
            {
                for (int j = 0; j < 12 && j < headerDTO.SystemId.Length; ++j)
                {
                    systemIdBytes[j] = headerDTO.SystemId[j];
                }
            }
            XElement idByteEl = new XElement("IdBytes");
            foreach (byte b in systemIdBytes)
            {
                idByteEl.Add(new XElement("IdByte", b));
            }
            headerElement.Add(idByteEl);
        }

        private void StoreFirstName(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("FirstName", headerDTO.FirstName));
        }

        private void StoreLastName(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("LastName", headerDTO.LastName));
        }

        private void StoreStreet(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("Street", headerDTO.Street));
        }

        private void StorePostCode(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("PostCode", headerDTO.PostCode));
        }

        private void StoreCity(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("City", headerDTO.City));
        }

        /// <summary>
        /// Splits Country into two bytes, low byte first. Country 300 (0x012C) gives Lo 44 and Hi
        /// 1; any bits above the lowest 16 are not written.
        /// </summary>
        private void StoreCountryIndex(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            byte lowByte = ((byte)(headerDTO.Country & 0xFF));
            byte highByte = ((byte)((headerDTO.Country >> 8) & 0xFF));
            XElement countryIndexEl = new XElement("CountryIndex");
            countryIndexEl.Add(new XElement("Lo", lowByte));
            countryIndexEl.Add(new XElement("Hi", highByte));
            headerElement.Add(countryIndexEl);
        }

        private void StoreLongitude(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("Longitude", headerDTO.Longitude));
        }

        private void StoreLatitude(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("Latitude", headerDTO.Latitude));
        }

        /// <summary>
        /// All phone elements go through StorePhoneNumber, so each holds a Name child followed by a
        /// PhoneNr child.
        /// </summary>
        private void StoreSecurityPhone(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            XElement securityPhoneEl = new XElement("SecurityPhone");
            StorePhoneNumber(headerDTO.SecurityPhone, securityPhoneEl);
            headerElement.Add(securityPhoneEl);
        }

        private void StoreUser1Phone(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            XElement user1PhoneEl = new XElement("User1Phone");
            StorePhoneNumber(headerDTO.User1Phone, user1PhoneEl);
            headerElement.Add(user1PhoneEl);
        }

        private void StoreUser2Phone(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            XElement user2PhoneEl = new XElement("User2Phone");
            StorePhoneNumber(headerDTO.User2Phone, user2PhoneEl);
            headerElement.Add(user2PhoneEl);
        }

        private void StoreUser3Phone(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            XElement user3PhoneEl = new XElement("User3Phone");
            StorePhoneNumber(headerDTO.User3Phone, user3PhoneEl);
            headerElement.Add(user3PhoneEl);
        }

        private void StoreUser4Phone(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            XElement user4PhoneEl = new XElement("User4Phone");
            StorePhoneNumber(headerDTO.User4Phone, user4PhoneEl);
            headerElement.Add(user4PhoneEl);
        }

        /// <summary>
        /// Notes with a null text or a null date are skipped; the others keep their order, with
        /// Date written before Text. The Notes element is written even when no note is kept.
        /// </summary>
        private void StoreNotes(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            XElement notesEl = new XElement("Notes");
            foreach (HomerNoteDTO noteDTO in headerDTO.Notes)
            {
                string text = noteDTO.Text;
                string date = noteDTO.Date;

                if (text != null && date != null)
                {
                    XElement noteEl = new XElement("Note");
                    noteEl.Add(new XElement("Date", date));
                    noteEl.Add(new XElement("Text", text));
                    notesEl.Add(noteEl);
                }
            }
            headerElement.Add(notesEl);
            
        }

        /// <summary>
        /// Stores a position, not a hash: the count of system time zones that come before the one
        /// equal to UTCZone. If the match is the third zone the value is 2; if nothing matches, the
        /// loop runs out and the value equals the number of zones. The number therefore depends on
        /// the time zone list of the machine running this code.
        /// </summary>
        private void StoreUTCTimeZoneHashCode(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            int timeZoneHashCode = 0;
            foreach (TimeZoneInfo zone in TimeZoneInfo.GetSystemTimeZones())
            {
                if (zone.Equals(headerDTO.UTCZone))
                {
                    break;
                }
                ++timeZoneHashCode;
            }
            headerElement.Add(new XElement("UTCTimeZoneHashCode", timeZoneHashCode));
        }

        private void StoreIsSummerTimeUsed(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("IsSummerTimeUsed", headerDTO.IsSummerTimeUsed));
        }

        private void StoreTemperatureUnit(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("TemperatureUnit", headerDTO.TemperatureUnit));
        }

        /// <summary>
        /// The element is written as LenghtUnit, and that exact text is the name in the output.
        /// </summary>
        private void StoreLengthUnit(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("LenghtUnit", headerDTO.LengthUnit));
        }

        private void StoreUserEmail(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("UserEmail", headerDTO.Email));
        }

        private void StoreHomerServerAddress(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("HomerServerAddress", headerDTO.HomerServerAddress));
        }

        private void StoreInstallerFirstName(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("InstallerFirstName", headerDTO.InstallerFirstName));
        }

        private void StoreInstallerLastName(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("InstallerLastName", headerDTO.InstallerLastName));
        }

        private void StoreInstallerCompany(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("InstallerCompany", headerDTO.InstallerCompany));
        }

        private void StoreInstallerPhone(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            XElement installerPhoneEl = new XElement("InstallerPhone");
            StorePhoneNumber(headerDTO.InstallerPhone, installerPhoneEl);
            headerElement.Add(installerPhoneEl);
        }

        private void StoreInstallerEmail(XContainer headerElement, HomerRomHeaderDTO headerDTO)
        {
            headerElement.Add(new XElement("InstallerEmail", headerDTO.InstallerEmail));
        }

        /// <summary>
        /// Name and number both come from the one HomerUserDTO, whose members are read directly, so
        /// a null nameAndNumber throws here.
        /// </summary>
        private void StorePhoneNumber(HomerUserDTO nameAndNumber, XContainer container)
        {
            container.Add(new XElement("Name", nameAndNumber.Name));
            container.Add(new XElement("PhoneNr", nameAndNumber.Number));
        }

        /// <summary>
        /// The type checks are separate ifs, not an else-if chain, so an object matching more than
        /// one of these types is written once for each match, in this order, and an object matching
        /// none is not written.
        /// </summary>
        private void SerializeElement(HomerRomElementDTOBase elementDTO, XContainer container)
        {
            if (elementDTO is HomerFloorDTO)
                SerializeFloor((HomerFloorDTO)elementDTO, container);
            if (elementDTO is HomerRoomDTO)
                SerializeRoom((HomerRoomDTO)elementDTO, container);
            if (elementDTO is HomerMemCellInVEPropertiesDTO)
                SerializeMemCellInVEProperties((HomerMemCellInVEPropertiesDTO)elementDTO, container);
            if (elementDTO is HomerUserSettingsDisplayDTO)
                SerializeUserSettingsDisplay((HomerUserSettingsDisplayDTO)elementDTO, container);
            if (elementDTO is HomerVEDescriptionDisplayDTO)
                SerializeVEDescriptionDisplay((HomerVEDescriptionDisplayDTO)elementDTO, container);
            if (elementDTO is HomerMobileDisplayDTO)
                SerializeMobileDisplayProperties((HomerMobileDisplayDTO)elementDTO, container);
            if (elementDTO is HomerVectorElementDTO)
                SerializeVectorElement((HomerVectorElementDTO)elementDTO, container);
        }
        /// <summary>
        /// Every project element writer calls this first, so StandardRomObjectProperties is the
        /// first child of each such element. Protocol is passed through
        /// MemCellHelper.GetProtocolValue; the remaining fields are written directly from the DTO.
        /// </summary>
        private void SerializeStandardRomHeader(StandardRomObjectPropertiesDTO propDTO, XContainer container)
        {
            XElement propEl = new XElement("StandardRomObjectProperties");
            propEl.Add(new XElement("Protocol", MemCellHelper.GetProtocolValue(propDTO.Protocol)));
            propEl.Add(new XElement("Class", propDTO.Class));
            propEl.Add(new XElement("RouterID", propDTO.RouterID));
            propEl.Add(new XElement("NetworkID", propDTO.RouterID));
            propEl.Add(new XElement("ObjectId", propDTO.ObjectId));
            propEl.Add(new XElement("ParentId", propDTO.ParentId));
            propEl.Add(new XElement("PosX", propDTO.PosX));
            propEl.Add(new XElement("PosY", propDTO.PosY));
            propEl.Add(new XElement("Preset", propDTO.Preset));
            propEl.Add(new XElement("Tag", propDTO.Tag));
            propEl.Add(new XElement("NodeID", propDTO.NodeID));
            container.Add(propEl);
        }


        /// <summary>
        /// A floor holds its properties block, its name and whether it is visible on the remote
        /// control.
        /// </summary>
        private void SerializeFloor(HomerFloorDTO floorDTO, XContainer container)
        {
            XElement floorEl = new XElement("Floor");
            SerializeStandardRomHeader(floorDTO.StandardRomObjectPropertiesDTO, floorEl);
            floorEl.Add(new XElement("Name", floorDTO.Name));
            floorEl.Add(new XElement("IsVisibleOnRemoteControl", floorDTO.IsVisibleOnRemoteControl));
            container.Add(floorEl);
        }


        /// <summary>
        /// Besides its name and name translation, a room stores its outline as one Vertex element
        /// per point, in the order of Vertices.
        /// </summary>
        private void SerializeRoom(HomerRoomDTO roomDTO, XContainer container)
        {
            XElement roomEl = new XElement("Room");
            SerializeStandardRomHeader(roomDTO.StandardRomObjectPropertiesDTO, roomEl);
            roomEl.Add(new XElement("Name", roomDTO.Name));
            roomEl.Add(new XElement("NameTranslationX", roomDTO.NameTranslationX));
            roomEl.Add(new XElement("NameTranslationY", roomDTO.NameTranslationY));
            XElement vertices = new XElement("Vertices");
            foreach (Point p in roomDTO.Vertices)
            {
                // Invariant culture keeps the decimal point a dot on every machine, so the
                // semicolon separator stays unambiguous: Point(1.5, 2) gives 1.5;2, where a
                // comma-decimal culture would give 1,5;2.
                string xVal = p.X.ToString(CultureInfo.InvariantCulture);
                string yVal = p.Y.ToString(CultureInfo.InvariantCulture);
                vertices.Add(new XElement("Vertex", xVal + ";" + yVal));
            }
            roomEl.Add(vertices);
            container.Add(roomEl);
        }

        /// <summary>
        /// Writes the referenced cell's name and type, the text shown before and after its value,
        /// and the font size.
        /// </summary>
        private void SerializeMemCellInVEProperties(HomerMemCellInVEPropertiesDTO mcinveDTO, XContainer container)
        {
            XElement mcinveEl = new XElement("MemCellInVEProperties");
            SerializeStandardRomHeader(mcinveDTO.StandardRomObjectPropertiesDTO, mcinveEl);
            mcinveEl.Add(new XElement("MemCellName", mcinveDTO.MemCellName));
            mcinveEl.Add(new XElement("MemCellType", mcinveDTO.MemCellType));
            mcinveEl.Add(new XElement("TextBeforeValue", mcinveDTO.TextBeforeValue));
            mcinveEl.Add(new XElement("TextAfterValue", mcinveDTO.TextAfterValue));
            mcinveEl.Add(new XElement("TextFontSize", mcinveDTO.TextFontSize));
            container.Add(mcinveEl);
        }

        /// <summary>
        /// A user settings display carries no fields beyond the shared properties block.
        /// </summary>
        private void SerializeUserSettingsDisplay(HomerUserSettingsDisplayDTO usdDTO, XContainer container)
        {
            XElement usdEl = new XElement("UserSettingsDisplay");
            SerializeStandardRomHeader(usdDTO.StandardRomObjectPropertiesDTO, usdEl); ;
            container.Add(usdEl);
        }

        /// <summary>
        /// After the properties block, writes the description text and whether it is visible to the
        /// user.
        /// </summary>
        private void SerializeVEDescriptionDisplay(HomerVEDescriptionDisplayDTO veDescDto, XContainer container)
        {
            XElement veDescEl = new XElement("VEDescriptionDisplay");
            SerializeStandardRomHeader(veDescDto.StandardRomObjectPropertiesDTO, veDescEl);
            veDescEl.Add(new XElement("DescriptionText", veDescDto.DescriptionText));
            veDescEl.Add(new XElement("VisibleForUser", veDescDto.VisibleForUser));
            container.Add(veDescEl);
        }

        /// <summary>
        /// Both dictionaries are written after RowCount and ColumnCount, each in its key
        /// enumeration order, with all cell descriptions before all attached object ids.
        /// </summary>
        private void SerializeMobileDisplayProperties(HomerMobileDisplayDTO mobileDisplayDto, XContainer container)
        {
            XElement mobileDisplayEl = new XElement("MobileDisplayProperties");
            SerializeStandardRomHeader(mobileDisplayDto.StandardRomObjectPropertiesDTO, mobileDisplayEl);
            mobileDisplayEl.Add(new XElement("DescriptionText", mobileDisplayDto.DescriptionText));
            mobileDisplayEl.Add(new XElement("RowCount", mobileDisplayDto.RowCount));
            mobileDisplayEl.Add(new XElement("ColumnCount", mobileDisplayDto.ColumnCount));

            // Each cell description becomes a CellDescription element whose children are a
            // CellIndex and a nested element also named CellDescription that carries the text.
            foreach (int rowIndex in mobileDisplayDto.CellDescriptions.Keys)
            {
                int i = rowIndex;

                mobileDisplayEl.Add(
                    new XElement("CellDescription",
                                 new XElement("CellIndex", i),
                                 new XElement("CellDescription", mobileDisplayDto.CellDescriptions[i])));
            }

            // Each key of AttachedVeObjectIds gives one CellAttachedVes element holding its
            // CellIndex and a VeObjectId with the value stored for that cell.
            foreach (int cellIndex in mobileDisplayDto.AttachedVeObjectIds.Keys)
            {
                int i = cellIndex;
                XElement xCellAttachedVes = new XElement("CellAttachedVes", new XElement("CellIndex", i));
                xCellAttachedVes.Add(new XElement("VeObjectId", mobileDisplayDto.AttachedVeObjectIds[i]));

                mobileDisplayEl.Add(xCellAttachedVes);
            }
            
            container.Add(mobileDisplayEl);
        }

        /// <summary>
        /// MemCells and Connections are built first, and the element is attached to the container
        /// only after extensions have run, so an extension sees the finished element before it
        /// becomes part of the document.
        /// </summary>
        private void SerializeVectorElement(HomerVectorElementDTO veDTO, XContainer container)
        {
            XElement veEl = new XElement("VectorElement");
            SerializeStandardRomHeader(veDTO.StandardRomObjectPropertiesDTO, veEl);
            // The file name is lowercased with the current culture's rules, and a null VEFileName
            // throws here.
            veEl.Add(new XElement("Name", veDTO.VEFileName.ToLower()));
            XElement memCells = new XElement("MemCells");
            foreach (MemCellDTO memCell in veDTO.MemCells)
            {
                XElement memCellX = new XElement("MemCell");
                memCellX.Add(new XElement("CellName", memCell.CellName));
                memCellX.Add(new XElement("CellValue", memCell.CellValue));
                memCells.Add(memCellX);
            }
            // Each connection records the source cell on this element plus the target object id
            // and cell it links to.
            XElement connectionsEl = new XElement("Connections");
            foreach (ConnectionDTO connection in veDTO.Connections)
            {
                XElement connectionEl = new XElement("Connection");
                connectionEl.Add(new XElement("SourceCellName", connection.SourceCellName));
                connectionEl.Add(new XElement("TargetObjectId", connection.TargetObjectId));
                connectionEl.Add(new XElement("TargetCellName", connection.TargetCellName));
                connectionsEl.Add(connectionEl);
            }
            veEl.Add(memCells);
            veEl.Add(connectionsEl);

            // Extensions are called in the order they were added, each with the DTO and the
            // element built so far.
            if (HasAtLeastOneExtension())
            {
                ((List<IHomerProjectXmlSerializationExtension>)iExtensions).ForEach(extension => extension.ProcessVectorElementDto(veDTO, veEl));
            }

            container.Add(veEl);
        }

        /// <summary>
        /// Returns false when no extension is registered, which skips the extension loop entirely.
        /// </summary>
        private bool HasAtLeastOneExtension()
        {
            return iExtensions != null && iExtensions.Count > 0;
        }
    }
}
