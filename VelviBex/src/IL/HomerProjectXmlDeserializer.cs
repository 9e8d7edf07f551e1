/*
 * Rebuilds a HomerProjectDTO from a project XML document. It reads header fields and version
 * numbers under Header, user settings from every UserSetting node, and one DTO per child of
 * ProjectElements, stored in RomElementDTOs under its ObjectId. DeserializeHomerProject drives the
 * whole read. Each element reader first fills the shared standard header through
 * DeserializeStandardRomHeader, whose layout is chosen by the instance flag Before2Version, and
 * then adds its own fields. MobileDisplayProperties nodes are read in a second pass so they can
 * link to elements already collected, and finished results are kept in a static cache that returns
 * the same DTO for identical markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows;
using Wintellect.PowerCollections;
using System.Globalization;
using WELLERO.Model;

namespace VelviBex.IL {
	/// <summary>
	/// Holds one piece of per-instance state, Before2Version, which has to be set before
	/// DeserializeHomerProject because every element header is read according to it; the result
	/// cache, by contrast, is static.
	/// </summary>
	public class HomerProjectXmlDeserializer {

        /// <summary>
        /// Shared by every instance of the class, and nothing in this class removes entries, so
        /// each distinct document's markup and DTO stay referenced for the life of the process.
        /// Before2Version is not part of the key, so a document first read under one setting of the
        /// flag is returned unchanged under the other.
        /// </summary>
        static Dictionary<string, HomerProjectDTO> memCache = new Dictionary<string,HomerProjectDTO>();

		#region Public Methods
		/// <summary>
		/// Reads in a fixed order: header, version bytes, user settings, the first pass over
		/// ProjectElements children, then MobileDisplayProperties. A missing required element or
		/// unparsable value throws out of this method, and in that case nothing is cached, since
		/// the cache write is the last step.
		/// </summary>
		public HomerProjectDTO DeserializeHomerProject(XDocument xDoc) {
            // The cache key is the document's full markup, so element names, attributes and
            // letter case all take part in the match. The DTO is shared rather than
            // copied, so a caller that edits it changes what later calls get.
            string cacheKey = xDoc.ToString();
            if (memCache.ContainsKey(cacheKey))
                return memCache[cacheKey];

			HomerProjectDTO projectDTO = new HomerProjectDTO();

			DeserializeHeader(xDoc, projectDTO);
            // The int is narrowed to byte in the default unchecked context, so a VersionMajor of
            // 300 would be stored as 44 (300 mod 256), while 0 to 255 pass unchanged;
            // VersionRevision is not read here.
            projectDTO.HeaderDTO.VersionMajor = (byte)GetVersionMajor(xDoc);
            projectDTO.HeaderDTO.VersionMinor = (byte)GetVersionMinor(xDoc);
            projectDTO.HeaderDTO.VersionBuild = (byte)GetVersionBuild(xDoc);
            DeserializeUserSettings(xDoc, projectDTO);

			// Takes the direct children of each ProjectElements node under the root, in document
			// order, and hands each one to DeserializeElement, which ignores names it has no
			// branch for.
			var elements = xDoc.Root.XPathSelectElements("./ProjectElements").Elements();
			foreach (XElement el in elements) {
				DeserializeElement(el, projectDTO);
			}

            // Runs only after the element loop above, so the RomElementDTOs filter in
            // DeserializeMobileDisplayProperties can see every other project element. These nodes
            // are also children of ProjectElements, and DeserializeElement has no branch for them,
            // so the first pass skips them.
            elements = xDoc.Root.XPathSelectElements("./ProjectElements/MobileDisplayProperties");
            foreach (XElement el in elements)
                DeserializeMobileDisplayProperties(el, projectDTO);

            // Stored only after every step succeeded; the same object is returned to this caller
            // and to any later caller with identical markup.
            memCache[cacheKey] = projectDTO;
			return projectDTO;
		}

		/// <summary>
		/// Selects the older element layout in DeserializeStandardRomHeader: TypeNumber instead of
		/// Class, no Protocol, RouterID, NetworkID or NodeID elements, and a protocol derived from
		/// the class number.
		/// </summary>
		bool before2Version = false;
		public bool Before2Version {
			get { return before2Version; }
			set { before2Version = value; }
		}

        #endregion

		#region GetVersion
        /// <summary>
        /// Header/VersionMajor is required: a missing element throws NullReferenceException on
        /// .Value, and non-integer text throws FormatException from int.Parse.
        /// </summary>
        public static int GetVersionMajor(XDocument xDoc) {
            var el = xDoc.Root.XPathSelectElement("./Header/VersionMajor");
            string text = el.Value;
            return int.Parse(text);
        }

        /// <summary>
        /// Same rules as VersionMajor; the element is required and must hold an integer.
        /// </summary>
        public static int GetVersionMinor(XDocument xDoc) {
            var el = xDoc.Root.XPathSelectElement("./Header/VersionMinor");
            string text = el .Value;
            return int.Parse(text);
        }

        /// <summary>
        /// Same rules as VersionMajor; the element is required and must hold an integer.
        /// </summary>
        public static int GetVersionBuild(XDocument xDoc) {
            var el = xDoc.Root.XPathSelectElement("./Header/VersionBuild");
            string text = el.Value;
            return int.Parse(text);
        }

        /// <summary>
        /// Unlike the other three version readers, a missing VersionRevision yields 0 instead of
        /// throwing; text that is present must still parse as an int.
        /// </summary>
        public static int GetVersionRevision(XDocument xDoc) {
            var el = xDoc.Root.XPathSelectElement("./Header/VersionRevision");
            if (el != null) {
                string text = el.Value;
                return int.Parse(text);
            } else
                return 0;
        }
		#endregion
        #region DeserializeUserSettings
        /// <summary>
        /// The //UserSetting path matches UserSetting elements at any depth of the document, not
        /// only directly under the root. Each one is read in document order into a fresh
        /// UserSettingsDTO that replaces any earlier one on the project.
        /// </summary>
        internal void DeserializeUserSettings(XDocument xDoc, HomerProjectDTO projectDTO) {
            UserSettingsDTO userSettingsDTO = new UserSettingsDTO();
            var userSettings = xDoc.Root.XPathSelectElements("//UserSetting");
            foreach (XElement el in userSettings)
            {
                DeserializeUserSetting(el, userSettingsDTO);
            }
            projectDTO.UserSettingsDto = userSettingsDTO;
        }

        private void DeserializeUserSetting(XElement container, UserSettingsDTO userSettingsDTO)
        {
            UserSettingDTO newUserSetting = new UserSettingDTO();
            // ObjectId and VectorElementName attributes are required: a missing one throws
            // NullReferenceException, and an ObjectId that is not an integer throws
            // FormatException.
            newUserSetting.ObjectId = int.Parse(container.Attribute("ObjectId").Value);
            newUserSetting.VectorElementName = container.Attribute("VectorElementName").Value;
            var memCells = container.XPathSelectElements("./MemCell");
            foreach (XElement memCellElement in memCells)
            {
                MemCellDTO newMemCell = new MemCellDTO();
                // Each MemCell must have Name and Value children; both values are kept as raw
                // strings without conversion.
                newMemCell.CellName = memCellElement.XPathSelectElement("./Name").Value;
                newMemCell.CellValue = memCellElement.XPathSelectElement("./Value").Value;
                newUserSetting.Settings.Add(newMemCell);
            }
            // A UserSetting with no MemCell children is dropped, so the settings list never holds
            // an entry with an empty Settings collection.
            if (newUserSetting.Settings.Count > 0)
                userSettingsDTO.UserSettings.Add(newUserSetting);
        }
        #endregion	  	
		#region Deserialize Header
		/// <summary>
		/// Each call fills an independent HeaderDTO field from one Header child, so the order only
		/// decides which missing element fails first. Plain text and numeric fields are required,
		/// while phone entries and notes may be absent.
		/// </summary>
		private void DeserializeHeader(XDocument xDoc, HomerProjectDTO projectDTO) {
			DeserializeSystemId(xDoc, projectDTO.HeaderDTO);
			DeserializeFirstName(xDoc, projectDTO.HeaderDTO);
			DeserializeLastName(xDoc, projectDTO.HeaderDTO);
			DeserializeStreet(xDoc, projectDTO.HeaderDTO);
			DeserializePostCode(xDoc, projectDTO.HeaderDTO);
			DeserializeCity(xDoc, projectDTO.HeaderDTO);
			DeserializeCountryIndex(xDoc, projectDTO.HeaderDTO);
			DeserializeLongitude(xDoc, projectDTO.HeaderDTO);
			DeserializeLatitude(xDoc, projectDTO.HeaderDTO);
			DeserializeSecurityPhone(xDoc, projectDTO.HeaderDTO);
			DeserializeUser1Phone(xDoc, projectDTO.HeaderDTO);
			DeserializeUser2Phone(xDoc, projectDTO.HeaderDTO);
			DeserializeUser3Phone(xDoc, projectDTO.HeaderDTO);
			DeserializeUser4Phone(xDoc, projectDTO.HeaderDTO);
			DeserializeNotes(xDoc, projectDTO.HeaderDTO);
			DeserializeUTCTimeZone(xDoc, projectDTO.HeaderDTO);
			DeserializeIsSummerTimeUsed(xDoc, projectDTO.HeaderDTO);
			DeserializeTemperatureUnit(xDoc, projectDTO.HeaderDTO);
			DeserializeLengthUnit(xDoc, projectDTO.HeaderDTO);
			DeserializeUserEmail(xDoc, projectDTO.HeaderDTO);
			DeserializeHomerServerAddress(xDoc, projectDTO.HeaderDTO);
			DeserializeInstallerFirstName(xDoc, projectDTO.HeaderDTO);
			DeserializeInstallerLastName(xDoc, projectDTO.HeaderDTO);
			DeserializeInstallerCompany(xDoc, projectDTO.HeaderDTO);
			DeserializeInstallerPhone(xDoc, projectDTO.HeaderDTO);
			DeserializeInstallerEmail(xDoc, projectDTO.HeaderDTO);
		}

		private void DeserializeSystemId(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			// Always allocates 12 bytes. With 5 IdByte elements, bytes 0 to 4 are set and 5 to 11
			// stay 0; with more than 12, the break stops after the twelfth so the index never runs
			// past the end. Each value must parse as 0 to 255.
			headerDTO.SystemId = new byte[12];
			var el = xDoc.Root.XPathSelectElements("./Header/IdBytes/IdByte");
			int i = 0;
			foreach (XElement idByte in el) {
				headerDTO.SystemId[i++] = byte.Parse(idByte.Value);
				if (i >= headerDTO.SystemId.Length) {
					break;
				}
			}
		}

		private void DeserializeFirstName(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/FirstName");
			string text = el.Value;
			headerDTO.FirstName = text;
		}

		private void DeserializeLastName(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/LastName");
			string text = el.Value;
			headerDTO.LastName = text;
		}

		private void DeserializeStreet(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/Street");
			string text = el.Value;
			headerDTO.Street = text;
		}

		private void DeserializePostCode(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/PostCode");
			string text = el.Value;
			headerDTO.PostCode = text;
		}

		private void DeserializeCity(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/City");
			string text = el.Value;
			headerDTO.City = text;
		}

		private void DeserializeCountryIndex(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el1 = xDoc.Root.XPathSelectElement("./Header/CountryIndex/Lo");
			var el2 = xDoc.Root.XPathSelectElement("./Header/CountryIndex/Hi");
			string textLo = el1.Value;
			string textHi = el2.Value;
			// Combines two bytes little-endian: Lo 5 and Hi 1 give 5 | (1 << 8) = 261. Neither
			// part is masked, so a Lo above 255 would overlap the bits of Hi.
			headerDTO.Country = (int.Parse(textLo) | (int.Parse(textHi) << 8));
		}

		private void DeserializeLatitude(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/Latitude");
			string text = el.Value;
			// InvariantCulture fixes the dot as the decimal separator, so "46.05" means 46.05 even
			// on a machine whose culture uses a comma.
			headerDTO.Latitude = float.Parse(text, CultureInfo.InvariantCulture.NumberFormat);
		}

		private void DeserializeLongitude(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/Longitude");
			string text = el.Value;
			// Parsed with the same invariant number format as Latitude.
			headerDTO.Longitude = float.Parse(text, CultureInfo.InvariantCulture.NumberFormat);
		}

		private void DeserializeSecurityPhone(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
            // SecurityPhone, the four user phones and the installer phone all go through
            // DeserializeUser, which writes into the HomerUserDTO objects already on the header
            // rather than replacing them.
            DeserializeUser(xDoc, headerDTO.SecurityPhone, "SecurityPhone");
		}

		private void DeserializeUser1Phone(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
            DeserializeUser(xDoc, headerDTO.User1Phone, "User1Phone");
		}

		private void DeserializeUser2Phone(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
            DeserializeUser(xDoc, headerDTO.User2Phone, "User2Phone");
		}

		private void DeserializeUser3Phone(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
            DeserializeUser(xDoc, headerDTO.User3Phone, "User3Phone");
		}

		private void DeserializeUser4Phone(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
            DeserializeUser(xDoc, headerDTO.User4Phone, "User4Phone");
		}

        /// <summary>
        /// If tag/PhoneNr is absent, the user object is left exactly as it was, even when a Name
        /// exists. Otherwise the name falls back to the tag itself, so a blank or missing Name
        /// stores "User2Phone" for that slot.
        /// </summary>
        private void DeserializeUser(XDocument xDoc, HomerUserDTO user, string tag) {
            var numberEl = xDoc.Root.XPathSelectElement("./Header/" + tag + "/PhoneNr");
            var nameEl = xDoc.Root.XPathSelectElement("./Header/" + tag + "/Name");
            if (numberEl != null) {
                string name = tag;
                if (nameEl != null && !string.IsNullOrWhiteSpace(nameEl.Value))
                    name = nameEl.Value;
                string userPhoneNumber = numberEl.Value;
                if (userPhoneNumber != null) {
                    // Normalizes before checking length. For example, "+49 (30) 1234" becomes
                    // "0049(30)1234", which fails the digit-only test below and is stored as
                    // "". Only a leading plus sign is meaningful, but every "+" becomes "00".
                    userPhoneNumber = userPhoneNumber.Replace("+", "00").Replace(" ", "").Replace("-", "").Replace(".", "");
                    // Truncation happens before the digit check, so a 25-digit number keeps its
                    // first 19 digits and still passes. A letter past the nineteenth character is
                    // cut off first and does not clear the number.
                    if (userPhoneNumber.Length > 19) userPhoneNumber = userPhoneNumber.Substring(0, 19);
                    if (!System.Text.RegularExpressions.Regex.IsMatch(userPhoneNumber, "^[0-9]+$")) userPhoneNumber = "";
                }

                user.Name = name;
                user.Number = userPhoneNumber;
            }
        }

        private void DeserializeNotes(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
            var notesEl = xDoc.Root.XPathSelectElements("./Header/Notes/Note");
            // XPathSelectElements never returns null, so this check always passes. A Note without
            // Date or Text throws a NullReferenceException on .Value before the null check is reached.
            if (notesEl != null) {
                // Notes are appended to the header's existing Notes list in document order.
                foreach (XElement noteEl in notesEl) {
                    string date = noteEl.XPathSelectElement("./Date").Value;
                    string text = noteEl.XPathSelectElement("./Text").Value;
                    if (date != null && text != null) {
                        headerDTO.Notes.Add(new HomerNoteDTO() { Date = date, Text = text });
                    }
                }
            }
		}

		/// <summary>
		/// UTCTimeZoneHashCode is used as a position in the list from
		/// TimeZoneInfo.GetSystemTimeZones: 0 picks the first zone, 5 the sixth. That list comes
		/// from the machine running this code, so the same number can select a different zone
		/// elsewhere. A negative or too large value leaves UTCZone unchanged.
		/// </summary>
		private void DeserializeUTCTimeZone(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/UTCTimeZoneHashCode");
			string text = el.Value;
			int code = int.Parse(text);
			int i = 0;
			foreach (TimeZoneInfo zone in TimeZoneInfo.GetSystemTimeZones()) {
				if (code == i) {
					headerDTO.UTCZone = zone;
					return;
				}
				i++;
			}
		}
		
		private void DeserializeIsSummerTimeUsed(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/IsSummerTimeUsed");
			string text = el.Value;
			// bool.Parse accepts "True" or "false" in any letter case, with surrounding white
			// space; anything else, including "1", throws FormatException.
			headerDTO.IsSummerTimeUsed = bool.Parse(text);
		}
		
		private void DeserializeTemperatureUnit(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/TemperatureUnit");
			string text = el.Value;
			// Enum.Parse matches member names case-sensitively, and an unknown name throws
			// ArgumentException. It also accepts a numeric string, which is cast to the enum even
			// if no member has that value.
			headerDTO.TemperatureUnit = (VelviBex.CommonData.TemperatureUnits)Enum.Parse(typeof(VelviBex.CommonData.TemperatureUnits), text);
		}
		
		private void DeserializeLengthUnit(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			// Reads the element named LenghtUnit, spelled exactly so; an element named LengthUnit
			// would not match, and .Value would then throw.
			var el = xDoc.Root.XPathSelectElement("./Header/LenghtUnit");
			string text = el.Value;
			headerDTO.LengthUnit = (VelviBex.CommonData.LengthUnits)Enum.Parse(typeof(VelviBex.CommonData.LengthUnits), text);
		}
		
		private void DeserializeUserEmail(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/UserEmail");
			string text = el.Value;
			headerDTO.Email = text;
		}
		
		private void DeserializeHomerServerAddress(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/HomerServerAddress");
			string text = el.Value;
			headerDTO.HomerServerAddress = text;
		}

		private void DeserializeInstallerFirstName(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/InstallerFirstName");
			string text = el.Value;
			headerDTO.InstallerFirstName = text;
		}
		
		private void DeserializeInstallerLastName(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/InstallerLastName");
			string text = el.Value;
			headerDTO.InstallerLastName = text;
		}
		
		private void DeserializeInstallerCompany(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/InstallerCompany");
			string text = el.Value;
			headerDTO.InstallerCompany = text;
		}
		
		private void DeserializeInstallerPhone(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
            // The installer phone follows the same normalization, 19-character limit and name
            // fallback as the user phones.
            DeserializeUser(xDoc, headerDTO.InstallerPhone, "InstallerPhone");
		}
		
		private void DeserializeInstallerEmail(XDocument xDoc, HomerRomHeaderDTO headerDTO) {
			var el = xDoc.Root.XPathSelectElement("./Header/InstallerEmail");
			string text = el.Value;
			headerDTO.InstallerEmail = text;
		}
		#endregion
		#region Deserialize Data
		/// <summary>
		/// Compares only the local name, with case, so namespaces are ignored and an element named
		/// room is skipped silently. The names differ, so at most one branch runs per element.
		/// </summary>
		private void DeserializeElement(XElement el, HomerProjectDTO projectDTO) {
			if (el.Name.LocalName.Equals("Floor")) {
				DeserializeFloor(el, projectDTO);
			}
			if (el.Name.LocalName.Equals("Room")) {
				DeserializeRoom(el, projectDTO);
			}
			if (el.Name.LocalName.Equals("MemCellInVEProperties")) {
				DeserializeMemCellInVEProperties(el, projectDTO);
			}
			if (el.Name.LocalName.Equals("UserSettingsDisplay")) {
				DeserializeUserSettingsDisplay(el, projectDTO);
			}
			if (el.Name.LocalName.Equals("VEDescriptionDisplay")) {
				DeserializeVEDescriptionDisplay(el, projectDTO);
			}
            if (el.Name.LocalName.Equals("VectorElement")) {
                DeserializeVectorElement(el, projectDTO);
            }
		}

		/// <summary>
		/// Layout before version 2: the class comes from TypeNumber, and Preset and Tag must fit a
		/// byte (0 to 255). Protocol and node id are not stored in this layout and are derived
		/// below from the class.
		/// </summary>
		private void DeserializeStandardRomHeaderBefore2(XNode el, StandardRomObjectPropertiesDTO standardRomHeader) {
            standardRomHeader.Class = int.Parse(el.XPathSelectElement("./StandardRomObjectProperties/TypeNumber").Value);
            standardRomHeader.ObjectId = int.Parse(el.XPathSelectElement("./StandardRomObjectProperties/ObjectId").Value);
            standardRomHeader.ParentId = int.Parse(el.XPathSelectElement("./StandardRomObjectProperties/ParentId").Value);
            standardRomHeader.PosX = short.Parse(el.XPathSelectElement("./StandardRomObjectProperties/PosX").Value);
            standardRomHeader.PosY = short.Parse(el.XPathSelectElement("./StandardRomObjectProperties/PosY").Value);
            standardRomHeader.Preset = byte.Parse(el.XPathSelectElement("./StandardRomObjectProperties/Preset").Value);
            standardRomHeader.Tag = byte.Parse(el.XPathSelectElement("./StandardRomObjectProperties/Tag").Value);
		    // For these classes the ParentObjectId element overrides the ParentId read just above.
		    // In this layout the element is required; DeserializeStandardRomHeader handles the newer layout where it
		    // may be missing.
		    if (standardRomHeader.Class == 259 || standardRomHeader.Class == 260 || standardRomHeader.Class == 258)
                standardRomHeader.ParentId = int.Parse(el.XPathSelectElement("./ParentObjectId").Value);
            // The class decides the protocol. Class 100 gives Zigbee, with NodeID copied from
            // ObjectId. Class 261 gives Wcan, 750 or 751 gives EnOcean, and 752 or 952 gives
            // Zigbee without a NodeID. Every other class, such as 3, 256 or 260, gives Sway.
            if (standardRomHeader.Class >= 4 && standardRomHeader.Class <= 255) {
                standardRomHeader.Protocol = VEProtocol.Zigbee;
                standardRomHeader.NodeID = standardRomHeader.ObjectId;
            } else if (standardRomHeader.Class == 261) {
                standardRomHeader.Protocol = VEProtocol.Wcan;
            } else if (standardRomHeader.Class == 750 || standardRomHeader.Class == 751) {
                standardRomHeader.Protocol = VEProtocol.EnOcean;
            } else if (standardRomHeader.Class == 952 || standardRomHeader.Class == 752) {
                standardRomHeader.Protocol = VEProtocol.Zigbee;
            } else {
                standardRomHeader.Protocol = VEProtocol.Sway;
            }
		}

        /// <summary>
        /// Dispatches on Before2Version. In the newer layout the Protocol, Class, RouterID,
        /// NetworkID, ObjectId, ParentId, PosX, PosY, Preset, Tag and NodeID elements are all
        /// required, and Preset and Tag accept the full short range.
        /// </summary>
        private void DeserializeStandardRomHeader(XNode el, StandardRomObjectPropertiesDTO standardRomHeader) {
			if (Before2Version) {
				DeserializeStandardRomHeaderBefore2(el, standardRomHeader);
			} else {
                // Class 261 overrides the stored protocol with Wcan, whatever protocol was saved.
                standardRomHeader.Protocol = WELLERO.Helpers.MemCellHelper.ParseProtocol(el.XPathSelectElement("./StandardRomObjectProperties/Protocol").Value);
                // Class is read after Protocol, so the class check can replace whatever
                // ParseProtocol returned.
                standardRomHeader.Class = int.Parse(el.XPathSelectElement("./StandardRomObjectProperties/Class").Value);
                if (standardRomHeader.Class == 261)
                    standardRomHeader.Protocol = VEProtocol.Wcan;
                standardRomHeader.RouterID = int.Parse(el.XPathSelectElement("./StandardRomObjectProperties/RouterID").Value);
                standardRomHeader.NetworkID = int.Parse(el.XPathSelectElement("./StandardRomObjectProperties/NetworkID").Value);
                standardRomHeader.ObjectId = int.Parse(el.XPathSelectElement("./StandardRomObjectProperties/ObjectId").Value);
				standardRomHeader.ParentId = int.Parse(el.XPathSelectElement("./StandardRomObjectProperties/ParentId").Value);
                // The try block means a malformed ParentObjectId, like a missing one, leaves
                // ParentId at the value read from StandardRomObjectProperties.
                if (standardRomHeader.Class == 259 || standardRomHeader.Class == 260 || standardRomHeader.Class == 258) {
                    try {
                        var parentObjectIdEl = el.XPathSelectElement("./ParentObjectId");
                        if (parentObjectIdEl != null) // MobileDisplay didn't had it...
                            standardRomHeader.ParentId = int.Parse(parentObjectIdEl.Value);
                    } catch (Exception ex) {
                        ex.ToString();
                    }
                }
                standardRomHeader.PosX = short.Parse(el.XPathSelectElement("./StandardRomObjectProperties/PosX").Value);
                standardRomHeader.PosY = short.Parse(el.XPathSelectElement("./StandardRomObjectProperties/PosY").Value);
                standardRomHeader.Preset = short.Parse(el.XPathSelectElement("./StandardRomObjectProperties/Preset").Value);
                standardRomHeader.Tag = short.Parse(el.XPathSelectElement("./StandardRomObjectProperties/Tag").Value);
                // NodeID must exist as an element but may be empty. Wcan keeps the text as a
                // string, and every other protocol needs an integer, so "A1" on an EnOcean element
                // throws FormatException. An empty NodeID on an element that is neither Zigbee nor
                // Wcan leaves NodeID at whatever the DTO already held.
                string nodeId = el.XPathSelectElement("./StandardRomObjectProperties/NodeID").Value;
                if (nodeId != null && nodeId != string.Empty) {
                    standardRomHeader.NodeID =
                        standardRomHeader.Protocol == VEProtocol.Wcan
                            ? (object) nodeId
                            : (object) int.Parse(nodeId);
                }else if (standardRomHeader.Protocol==VEProtocol.Zigbee) {// Old xml does not save nodeID for ZigBee elements
                    // ObjectId was read above, so this fallback uses the element's own id.
                    standardRomHeader.NodeID = standardRomHeader.ObjectId;
                }
            }
		}

		/// <summary>
		/// Name is required. A missing IsVisibleOnRemoteControl counts as visible, so files without
		/// that element show every floor.
		/// </summary>
		private void DeserializeFloor(XNode el, HomerProjectDTO projectDTO) {
			HomerFloorDTO floorDTO = new HomerFloorDTO();
			DeserializeStandardRomHeader(el, floorDTO.StandardRomObjectPropertiesDTO);
            floorDTO.Name = el.XPathSelectElement("./Name").Value;
            var isVisibleOnRemoteControlElement = el.XPathSelectElement("./IsVisibleOnRemoteControl");
            if (isVisibleOnRemoteControlElement != null)
                floorDTO.IsVisibleOnRemoteControl = bool.Parse(isVisibleOnRemoteControlElement.Value);
            else
                floorDTO.IsVisibleOnRemoteControl = true;

			// Keyed by ObjectId. Every element reader stores into RomElementDTOs the same way, and
			// the MobileDisplayProperties pass looks ids up there.
			projectDTO.RomElementDTOs.Add(floorDTO.StandardRomObjectPropertiesDTO.ObjectId, floorDTO);
		}

		private void DeserializeRoom(XNode el, HomerProjectDTO projectDTO) {
			HomerRoomDTO roomDTO = new HomerRoomDTO();
			DeserializeStandardRomHeader(el, roomDTO.StandardRomObjectPropertiesDTO);
            roomDTO.Name = el.XPathSelectElement("./Name").Value;
			roomDTO.NameTranslationX = short.Parse(el.XPathSelectElement("./NameTranslationX").Value);
			roomDTO.NameTranslationY = short.Parse(el.XPathSelectElement("./NameTranslationY").Value);
			List<Point> poinList = new List<Point>();
			var vertices = el.XPathSelectElements("./Vertices/Vertex");
			foreach (XElement vertex in vertices) {
				// Each Vertex holds "x;y" in invariant culture: "12.5; 40" gives Point(12.5, 40)
				// after Trim. Parts after the second are ignored, and a vertex with no ';' throws
				// IndexOutOfRangeException on the second index.
				string[] vertex2Coordinates = vertex.Value.Split(new char[] { ';' });
				double x = double.Parse(vertex2Coordinates[0].Trim(), CultureInfo.InvariantCulture.NumberFormat);
				double y = double.Parse(vertex2Coordinates[1].Trim(), CultureInfo.InvariantCulture.NumberFormat);
				poinList.Add(new Point(x, y));
			}
			// Vertices keep document order; a room without Vertex elements gets an empty array.
			roomDTO.Vertices = poinList.ToArray();
			projectDTO.RomElementDTOs.Add(roomDTO.StandardRomObjectPropertiesDTO.ObjectId, roomDTO);
		}

		private void DeserializeMemCellInVEProperties(XNode el, HomerProjectDTO projectDTO) {
			HomerMemCellInVEPropertiesDTO memCellDTO = new HomerMemCellInVEPropertiesDTO();
			DeserializeStandardRomHeader(el, memCellDTO.StandardRomObjectPropertiesDTO);
            memCellDTO.MemCellName = el.XPathSelectElement("./MemCellName").Value;
			memCellDTO.MemCellType = (MemCellType)(Enum.Parse(typeof(MemCellType), el.XPathSelectElement("./MemCellType").Value));
			memCellDTO.TextBeforeValue = el.XPathSelectElement("./TextBeforeValue").Value;
			memCellDTO.TextAfterValue = el.XPathSelectElement("./TextAfterValue").Value;
            // The font size defaults to 12, and a stored value is used only within 8 to 24: 10 is
            // kept, while 30 or 6 fall back to 12. A value that is not an integer still throws.
            memCellDTO.TextFontSize = 12;
            var fontSize = el.XPathSelectElement("./TextFontSize");
            if (fontSize != null) {
                int fs = int.Parse(fontSize.Value);
                if (fs >= 8 && fs <= 24)
                    memCellDTO.TextFontSize = fs;
            }
			projectDTO.RomElementDTOs.Add(memCellDTO.StandardRomObjectPropertiesDTO.ObjectId, memCellDTO);
		}

		/// <summary>
		/// Only the standard header is read; any other children of this element are ignored.
		/// </summary>
		private void DeserializeUserSettingsDisplay(XNode el, HomerProjectDTO projectDTO) {
			HomerUserSettingsDisplayDTO userSettingsDispDTO = new HomerUserSettingsDisplayDTO();
			DeserializeStandardRomHeader(el, userSettingsDispDTO.StandardRomObjectPropertiesDTO);

			projectDTO.RomElementDTOs.Add(userSettingsDispDTO.StandardRomObjectPropertiesDTO.ObjectId, userSettingsDispDTO);
		}

		private void DeserializeVEDescriptionDisplay(XNode el, HomerProjectDTO projectDTO) {
			HomerVEDescriptionDisplayDTO veDescDispDTO = new HomerVEDescriptionDisplayDTO();
			DeserializeStandardRomHeader(el, veDescDispDTO.StandardRomObjectPropertiesDTO);
			veDescDispDTO.DescriptionText = el.XPathSelectElement("./DescriptionText").Value;
			// VisibleForUser is required and parsed with bool.Parse, so it must read True or False
			// in some letter case.
			veDescDispDTO.VisibleForUser = bool.Parse(el.XPathSelectElement("./VisibleForUser").Value);

			projectDTO.RomElementDTOs.Add(veDescDispDTO.StandardRomObjectPropertiesDTO.ObjectId, veDescDispDTO);
		}

		/// <summary>
		/// Runs in the second pass, so RomElementDTOs also holds any MobileDisplayProperties read
		/// before this one, but not those after it.
		/// </summary>
		private void DeserializeMobileDisplayProperties(XNode el, HomerProjectDTO projectDTO) {
			HomerMobileDisplayDTO newDTO = new HomerMobileDisplayDTO();
			DeserializeStandardRomHeader(el, newDTO.StandardRomObjectPropertiesDTO);
            newDTO.DescriptionText = el.XPathSelectElement("./DescriptionText").Value;
			newDTO.RowCount = int.Parse(el.XPathSelectElement("./RowCount").Value);
			newDTO.ColumnCount = int.Parse(el.XPathSelectElement("./ColumnCount").Value);
			var cellDescrElements = el.XPathSelectElements("./CellDescription");
			Dictionary<int, string> cellDescriptions = new Dictionary<int, string>();
            // The dictionary is assigned before it is filled, so the entries added in the loop
            // below are visible through CellDescriptions.
            newDTO.CellDescriptions = cellDescriptions;
			foreach (XElement cellDescr in cellDescrElements) {
				// Each CellDescription wrapper carries a CellIndex and a nested CellDescription
				// with the text. A repeated CellIndex throws ArgumentException from
				// Dictionary.Add.
				int index = int.Parse(cellDescr.XPathSelectElement("./CellIndex").Value);
				string text = cellDescr.XPathSelectElement("./CellDescription").Value;
				cellDescriptions.Add(index, text);
			}
			var cellAttachedVesElements = el.XPathSelectElements("./CellAttachedVes");
            newDTO.AttachedVeObjectIds = new Dictionary<int, int>();
			// Per cell, only the first listed VE whose id exists in RomElementDTOs is kept: cell 2
			// listing 15 (absent), 17 and 18 maps 2 to 17. Ids not found are skipped, and a cell
			// with none found gets no entry.
			foreach (XElement cellAttachedVes in cellAttachedVesElements) {
				int index = int.Parse(cellAttachedVes.XPathSelectElement("./CellIndex").Value);
				var attachedVeElements = cellAttachedVes.XPathSelectElements("./VeObjectId");
				foreach (XElement attachedVe in attachedVeElements) {
					int veObjectId = int.Parse(attachedVe.Value);
                    if (projectDTO.RomElementDTOs.ContainsKey(veObjectId)) {
                        if (!newDTO.AttachedVeObjectIds.ContainsKey(index))
                            newDTO.AttachedVeObjectIds[index] = veObjectId;
                    } else {
                        attachedVe.ToString();
                    }
				}
			}

			// Added only after its attachments were resolved, so later MobileDisplayProperties
			// nodes can attach to this display, while its own lookups ran without it.
			projectDTO.RomElementDTOs.Add(newDTO.StandardRomObjectPropertiesDTO.ObjectId, newDTO);
		}
        /// <summary>
        /// The Name element is stored as VEFileName. MemCells and Connections start as new empty
        /// lists and keep document order. Every MemCell needs CellName and CellValue, and every
        /// Connection needs SourceCellName, TargetCellName and an integer TargetObjectId.
        /// </summary>
        private void DeserializeVectorElement(XNode el, HomerProjectDTO projectDTO) {
            HomerVectorElementDTO newDTO = new HomerVectorElementDTO();
            DeserializeStandardRomHeader(el, newDTO.StandardRomObjectPropertiesDTO);
            newDTO.VEFileName = el.XPathSelectElement("./Name").Value;

            newDTO.MemCells = new List<MemCellDTO>();
            newDTO.Connections = new List<ConnectionDTO>();

            var memCellElements = el.XPathSelectElements("./MemCells/MemCell");
            foreach (var memCellElement in memCellElements) {
                MemCellDTO memCell = new MemCellDTO();
                newDTO.MemCells.Add(memCell);
                memCell.CellName = memCellElement.XPathSelectElement("./CellName").Value;
                memCell.CellValue = memCellElement.XPathSelectElement("./CellValue").Value;
            }
            var connectionElements = el.XPathSelectElements("./Connections/Connection");
            foreach (var connectionElement in connectionElements) {
                ConnectionDTO connection = new ConnectionDTO();
                newDTO.Connections.Add(connection);
                connection.SourceCellName = connectionElement.XPathSelectElement("./SourceCellName").Value;
                // TargetObjectId is stored as read; unlike the attachments of mobile displays, it
                // is not looked up in RomElementDTOs.
                connection.TargetObjectId = int.Parse(connectionElement.XPathSelectElement("./TargetObjectId").Value);
                connection.TargetCellName = connectionElement.XPathSelectElement("./TargetCellName").Value;
            }
            projectDTO.RomElementDTOs.Add(newDTO.StandardRomObjectPropertiesDTO.ObjectId, newDTO);
        }

		#endregion
	}
}
