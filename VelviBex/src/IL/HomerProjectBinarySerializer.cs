/*
 * Turns a Homer project DTO into a flat ROM image: an array of up to 0x10000
 * MemoryVectorCellDescriptor cells, each holding one byte value and a descriptive label, with a
 * variant that reduces it to a plain byte array. SerializeHomerProject first fills a header that
 * always takes 1024 cells. It does this through a chain of Fill* methods, each taking the current
 * offset and returning the offset just past what it wrote. It then appends each ROM-writable
 * element, dispatched by DTO type to a floor, room, mobile-display or vector-element writer. All
 * of these share the standard-properties block and the mem-cell writer, and vector elements patch
 * their connection cells with RAM addresses taken from the correlations manager. The buffer,
 * header DTO and RAM index table sit in instance fields for the length of one call, so every
 * helper relies on SerializeHomerProject having set them first, and trailing unwritten cells are
 * trimmed from the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using VelviBex.Model;
using VelviBex.ViewModel.Dialogs;
using WELLERO.Helpers;
using WELLERO.Model;
using WELLERO.VectorSubElements;
using Utils;
using Utils.Localisation;


namespace VelviBex.IL
{
    /// <summary>
    /// Serializer for Homer Project.
    /// </summary>
    public class HomerProjectBinarySerializer
    {
        #region Fields
        /// <summary>
        /// Working image for the call in progress. Cells that nothing wrote stay null, which is how
        /// SerializeHomerProject finds the end of the data and how the byte-array variant knows to
        /// emit 0 for them.
        /// </summary>
        private MemoryVectorCellDescriptor[] romVector;
        /// <summary>
        /// Header of the project being serialized. It is set at the start of each
        /// SerializeHomerProject call and read by every Fill* method and every *AsUTF8ByteCount
        /// property.
        /// </summary>
        private HomerRomHeaderDTO headerDTO;
        /// <summary>
        /// Supplies the RAM index table, the RAM vector size and the object-id-to-vector-element
        /// map used by vector elements. It is set once, in the constructor.
        /// </summary>
        private CorrelationsManager correlations = null; 
        /// <summary>
        /// Per-object RAM base addresses indexed by ObjectId, regenerated on every call.
        /// Connections add a cell offset to one of these to get the 16-bit address that is written
        /// into ROM.
        /// </summary>
        private int[] ramIndexTable;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="correlations"></param>
        public HomerProjectBinarySerializer(CorrelationsManager correlations)
        {
            // Rejecting null here lets every later use of Correlations skip its own check.
            if (correlations == null)
                throw new System.ArgumentNullException("correlations");
            Correlations = correlations;
        }

        /// <summary>
        /// Serialize HomerProjectDTO object to array of MemoryVectorCellDescriptor.
        /// </summary>
        /// <param name="project">Input homer DTO project.</param>
        /// <returns>Rom vector.</returns>
        public MemoryVectorCellDescriptor[] SerializeHomerProject(HomerProjectDTO project)
        {
            // 0x10000 = 65536 cells is the whole ROM image. The element writers throw
            // MemVectorSizeOverflowException instead of indexing past it.
            RomVector = new MemoryVectorCellDescriptor[0x10000];

            // A freshly allocated array is already all null; the loop states the "null means
            // unwritten" rule that the trimming below and the byte-array variant depend on.
            for (int i = 0; i < RomVector.Length; i++)
                RomVector[i] = null;

            // The header and the RAM table are stored in fields before any writing, because the
            // Fill* methods and SerializeVectorElement read them from there rather than from
            // parameters. Two overlapping calls on one instance would therefore overwrite each
            // other's buffer and header.
            HeaderDTO = project.HeaderDTO;
            RamIndexTable = Correlations.GenerateRAMIndexTable();

            // SerializeHeader always returns 1024, so the first element starts at cell 1024 no
            // matter how much of the header was actually filled.
            int offset = 0;

            //Serialize header
            offset += SerializeHeader(offset, project);

            //Serialize objects
            foreach (KeyValuePair<int, HomerRomElementDTOBase> kvPair in project.RomElementDTOs)
            {
                // Elements that the correlations manager reports as not writable to ROM are
                // skipped and take no space. The rest are laid out back to back in the
                // dictionary's enumeration order.
                if (CorrelationsManager.IsWritableToRomObject(kvPair.Value) == false)
                    continue;

                // Each writer returns the computed byte count of its element (from
                // HomerProjectUtils or from the VE definition), not the number of cells it
                // touched. The next element therefore starts at offset plus that count, even where
                // fewer cells were written and null gaps remain.
                offset += SerializeElement(kvPair.Value, offset);
            }
            #region Compute actual Rom file size, and copy data to return vector.

            //Find actual vector size
            int realSize = 0;
            // Scans backwards for the last non-null cell. For example, if the highest written
            // index is 1500, realSize becomes 1501. Null gaps below that index are kept as they
            // are.
            for (int i = RomVector.Length - 1; i >= 0; i--)
            {
                if (RomVector[i] != null)
                {
                    realSize = i + 1;
                    break;
                }
            }

            // Copies into an exact-size array, so callers get only the used prefix of the 64 KiB
            // buffer.
            MemoryVectorCellDescriptor[] actualVector = new MemoryVectorCellDescriptor[realSize];

            for (int i = 0; i < realSize; i++)
            {
                actualVector[i] = RomVector[i];
            }

            #endregion

            return actualVector;
        }

        /// <summary>
        /// Serialize HomerProjectDTO object to byte array.
        /// </summary>
        /// <param name="project">Input homer DTO project.</param>
        /// <returns>Rom vector.</returns>
        public byte[] SerializeHomerProjectAsByteArray(HomerProjectDTO project)
        {
            // Reuses the full cell serialization and then keeps only each cell's value.
            MemoryVectorCellDescriptor[] romVector = SerializeHomerProject(project);

            byte[] arrayOfBytes = new byte[romVector.Length];

            for (int i = 0; i < arrayOfBytes.Length; i++)
            {
                // Null cells, such as the unused tail of the 1024-cell header or bytes an element
                // writer skipped, become 0.
                arrayOfBytes[i] = romVector[i] != null ? romVector[i].Value : (byte)0;
            }

            return arrayOfBytes;
        }

        #region Private properties
        /// <summary>
        /// Private wrappers over the fields that all serializing methods share during one call.
        /// </summary>
        private MemoryVectorCellDescriptor[] RomVector
        {
            get { return romVector; }
            set { romVector = value; }
        }

        private HomerRomHeaderDTO HeaderDTO
        {
            get { return headerDTO; }
            set { headerDTO = value; }
        }

        private CorrelationsManager Correlations
        {
            get { return correlations; }
            set { correlations = value; }
        }

        private int[] RamIndexTable
        {
            get { return ramIndexTable; }
            set { ramIndexTable = value; }
        }
        #endregion

        /// <summary>
        /// Detect DTO type and forward serialization to coresponding method.
        /// </summary>
        /// <param name="element">Input DTO.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>Count of added cells.</returns>
        /// <exception cref="System.Exception">Function does not support input type.</exception>
        private int SerializeElement(HomerRomElementDTOBase element, int offset)
        {
            // The first matching type test wins, so the order of these checks decides which writer
            // handles a DTO that matches more than one of them. A type outside all four branches
            // throws a general Exception.
            if (element is HomerFloorDTO)
            {
                return SerializeFloor((HomerFloorDTO)element, offset);
            }
            else if (element is HomerRoomDTO)
            {
                return SerializeRoom((HomerRoomDTO)element, offset);
            }
            else if (element is HomerMobileDisplayDTO)
            {
                return SerializeMobileGrid((HomerMobileDisplayDTO)element, offset);
            }
            else if (element is HomerVectorElementDTO)
            {
                return SerializeVectorElement((HomerVectorElementDTO)element, offset);
            }
            else
                throw new System.Exception("Should not be here. Element is" + element);
        }

        #region - Serialize header -
        /// <summary>
        /// Serialize rom header.
        /// </summary>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <param name="project">Source project.</param>
        /// <returns>Count of added cells.</returns>
        private int SerializeHeader(int offset, HomerProjectDTO project)
        {
            // Every Fill* method writes into this same buffer and returns the offset just past its
            // data. The order of the calls below therefore defines the header byte layout, and
            // inserting or reordering a call shifts every later field.
            MemoryVectorCellDescriptor[] memory = RomVector;

            // Cells 0–9: three 16-bit version numbers (six cells) followed by the four-byte
            // library code.
            offset = FillVersionAndLibraryCode(memory, offset);

            #region Fixed section fill.

            // From cell 10 the layout is: ROM/RAM sizes 10–17, system ID 18–29, country 30–31,
            // longitude 32–35, latitude 36–39, and the security and four user phone blocks 40–139.
            // Then come UTC offset 140–141, summer flag 142, temperature unit 143, length unit and
            // spacer 144–145, update date 146–153, user email 154–195, server address 196–237,
            // installer phone 238–257 and installer email 258–299.
            offset = FillRomAndRamVectorsSize(memory, offset, project);
            offset = FillSystemId(memory, offset);
            offset = FillCountryIndex(memory, offset);
            offset = FillLongitude(memory, offset);
            offset = FillLatitude(memory, offset);
            offset = FillSecurityPhone(memory, offset);
            offset = FillUser1Phone(memory, offset);
            offset = FillUser2Phone(memory, offset);
            offset = FillUser3Phone(memory, offset);
            offset = FillUser4Phone(memory, offset);
            offset = FillUTCTimeZone(memory, offset);
            offset = FillIsSummerTimeUsed(memory, offset);
            offset = FillTemperatureUnit(memory, offset);
            offset = FillLengthUnit(memory, offset);
            offset = FillUpdateDate(memory, offset);
            offset = FillUserEmail(memory, offset);
            offset = FillHomerServerAddress(memory, offset);
            offset = FillInstallerPhone(memory, offset);
            offset = FillInstallerEmail(memory, offset);

            // The project name takes 128 cells (300–427) when its UTF-16 form fits; a longer name
            // pushes every field after it further out.
            offset = FillProjectName(HeaderDTO.ProjectName, memory, offset);
            // Each length-prefixed string is one count byte plus its UTF-8 bytes, so where each
            // one starts depends on all the earlier ones. For example, FirstName "abc" takes 4
            // cells and LastName begins right after them.
            offset = FillHCString(HeaderDTO.FirstName, FirstNameAsUTF8ByteCount, memory, offset);
            offset = FillHCString(HeaderDTO.LastName, LastNameAsUTF8ByteCount, memory, offset);
            offset = FillHCString(HeaderDTO.Street, StreetAsUTF8ByteCount, memory, offset);
            offset = FillHCString(HeaderDTO.PostCode, PostCodeAsUTF8ByteCount, memory, offset);
            offset = FillHCString(HeaderDTO.City, CityAsUTF8ByteCount, memory, offset);
            offset = FillHCString(HeaderDTO.InstallerFirstName, InstallerFirstNameAsUTF8ByteCount, memory, offset);
            offset = FillHCString(HeaderDTO.InstallerLastName, InstallerLastNameAsUTF8ByteCount, memory, offset);
            offset = FillHCString(HeaderDTO.InstallerCompany, InstallerCompanyAsUTF8ByteCount, memory, offset);
            // The time zone is written as a four-cell index after the variable-length strings, so
            // its position also varies with them.
            offset = FillUTCTimeZoneId(memory, offset);

            //This should never happen
            if ((RealRomHeaderPCBAwareBytesCount + RealRomHeaderStringsBytesCount) > 1024)
            {
                // Throws when the fixed 355 plus the summed string sizes exceeds the 1024-cell
                // header. For example, nine strings of 50 UTF-8 bytes each add 9 × 51 = 459,
                // giving 814, which passes. The check uses these computed figures, not the offset
                // the Fill* calls actually reached.
                throw new Exception(HomerProjectBinarySerializer_Res.Exception_FinalyQuantityOfBytesHeaderIsToBig);
            }

            #endregion
            // The header always counts as 1024 cells, so anything between the last written header
            // byte and cell 1024 stays null.
            return 1024;
        }

        /// <summary>
        /// Returns byte count of non-string data inside of header.
        /// </summary>
        /// <returns>Returns byte count of non-string data inside of header.</returns>
        private int RealRomHeaderPCBAwareBytesCount
        {
            get
            {
                // Fixed count of non-string header bytes, used only in the header size check of
                // SerializeHeader.
                const int MEMCELLS_BYTES_COUNT = 355;
                // 355  Header has 355 bytes nonstring based information

                return MEMCELLS_BYTES_COUNT;
            }
        }

        /// <summary>
        /// Returns byte count of data representing strings inside of header (byte count calculated for UTF8 code in given strings)
        /// </summary>
        /// <returns>Returns byte count of data representing strings inside of header (byte count calculated for UTF8 code in given strings)</returns>
        private int RealRomHeaderStringsBytesCount
        {
            get
            {
                // One count byte per string plus its UTF-8 length, over the eight HC strings and
                // the time zone id. For example, FirstName "abc", LastName "xyz" and all others
                // empty give 4 + 4 + 7 × 1 = 15.
                int bytesCount =
                    1 + FirstNameAsUTF8ByteCount +
                    1 + LastNameAsUTF8ByteCount +
                    1 + StreetAsUTF8ByteCount +
                    1 + PostCodeAsUTF8ByteCount +
                    1 + CityAsUTF8ByteCount +
                    1 + InstallerFirstNameAsUTF8ByteCount +
                    1 + InstallerLastNameAsUTF8ByteCount +
                    1 + InstallerCompanyAsUTF8ByteCount +
                    1 + UTCTimeZoneAsUTF8ByteCount;
                
                 return bytesCount;
            }
        }

        /// <summary>
        /// UTF-8 byte length of FirstName, or 0 for null or empty, reduced modulo 256 by the mask.
        /// For example, "é" counts 2, and a 300-byte value reports 44. The same value becomes the
        /// count byte that FillHCString writes.
        /// </summary>
        private byte FirstNameAsUTF8ByteCount
        {
            get
            {
                if (string.IsNullOrEmpty(HeaderDTO.FirstName))
                    return 0;
                else
                {
                    UTF8Encoding asciiEncoding = new UTF8Encoding();
                    int byteCount = asciiEncoding.GetByteCount(HeaderDTO.FirstName);

                    return (byte)(byteCount & 0xFF);
                }
            }
        }

        /// <summary>
        /// Same computation as FirstNameAsUTF8ByteCount, applied to LastName.
        /// </summary>
        private byte LastNameAsUTF8ByteCount
        {
            get
            {
                if (string.IsNullOrEmpty(HeaderDTO.LastName))
                    return 0;
                else
                {
                    UTF8Encoding asciiEncoding = new UTF8Encoding();
                    int byteCount = asciiEncoding.GetByteCount(HeaderDTO.LastName);

                    return (byte)(byteCount & 0xFF);
                }
            }
        }

        /// <summary>
        /// Same computation as FirstNameAsUTF8ByteCount, applied to Street.
        /// </summary>
        private byte StreetAsUTF8ByteCount
        {
            get
            {
                if (string.IsNullOrEmpty(HeaderDTO.Street))
                    return 0;
                else
                {
                    UTF8Encoding asciiEncoding = new UTF8Encoding();
                    int byteCount = asciiEncoding.GetByteCount(HeaderDTO.Street);

                    return (byte)(byteCount & 0xFF);
                }
            }
        }

        /// <summary>
        /// Same computation as FirstNameAsUTF8ByteCount, applied to PostCode.
        /// </summary>
        private byte PostCodeAsUTF8ByteCount
        {
            get
            {
                if (string.IsNullOrEmpty(HeaderDTO.PostCode))
                    return 0;
                else
                {
                    UTF8Encoding asciiEncoding = new UTF8Encoding();
                    int byteCount = asciiEncoding.GetByteCount(HeaderDTO.PostCode);

                    return (byte)(byteCount & 0xFF);
                }
            }
        }

        /// <summary>
        /// Same computation as FirstNameAsUTF8ByteCount, applied to City.
        /// </summary>
        private byte CityAsUTF8ByteCount
        {
            get
            {
                if (string.IsNullOrEmpty(HeaderDTO.City))
                    return 0;
                else
                {
                    UTF8Encoding asciiEncoding = new UTF8Encoding();
                    int byteCount = asciiEncoding.GetByteCount(HeaderDTO.City);

                    return (byte)(byteCount & 0xFF);
                }
            }
        }

        /// <summary>
        /// Same computation as FirstNameAsUTF8ByteCount, applied to InstallerFirstName.
        /// </summary>
        private byte InstallerFirstNameAsUTF8ByteCount
        {
            get
            {
                if (string.IsNullOrEmpty(HeaderDTO.InstallerFirstName))
                    return 0;
                else
                {
                    UTF8Encoding asciiEncoding = new UTF8Encoding();
                    int byteCount = asciiEncoding.GetByteCount(HeaderDTO.InstallerFirstName);

                    return (byte)(byteCount & 0xFF);
                }
            }
        }

        /// <summary>
        /// Same computation as FirstNameAsUTF8ByteCount, applied to InstallerLastName.
        /// </summary>
        private byte InstallerLastNameAsUTF8ByteCount
        {
            get
            {
                if (string.IsNullOrEmpty(HeaderDTO.InstallerLastName))
                    return 0;
                else
                {
                    UTF8Encoding asciiEncoding = new UTF8Encoding();
                    int byteCount = asciiEncoding.GetByteCount(HeaderDTO.InstallerLastName);

                    return (byte)(byteCount & 0xFF);
                }
            }
        }

        /// <summary>
        /// Same computation as FirstNameAsUTF8ByteCount, applied to InstallerCompany.
        /// </summary>
        private byte InstallerCompanyAsUTF8ByteCount
        {
            get
            {
                if (string.IsNullOrEmpty(HeaderDTO.InstallerCompany))
                    return 0;
                else
                {
                    UTF8Encoding asciiEncoding = new UTF8Encoding();
                    int byteCount = asciiEncoding.GetByteCount(HeaderDTO.InstallerCompany);

                    return (byte)(byteCount & 0xFF);
                }
            }
        }

        /// <summary>
        /// Measures the UTF-8 length of the time zone's Id string, which feeds only the header size
        /// estimate; FillUTCTimeZoneId writes a four-cell index instead. HeaderDTO.UTCZone must be
        /// non-null.
        /// </summary>
        private byte UTCTimeZoneAsUTF8ByteCount
        {
            get
            {
                if (string.IsNullOrEmpty(HeaderDTO.UTCZone.Id))
                    return 0;
                else
                {
                    UTF8Encoding asciiEncoding = new UTF8Encoding();
                    int byteCount = asciiEncoding.GetByteCount(HeaderDTO.UTCZone.Id);

                    return (byte)(byteCount & 0xFF);
                }
            }
        }

        /// <summary>
        /// Forwards to the three-argument overload with a limit of 255.
        /// </summary>
        private byte UTF8ByteCount(string value, string memberName)
        {
            return UTF8ByteCount(value, memberName, 255);
        }

        /// <summary>
        /// Returns the UTF-8 byte count of value modulo 256, or 0 for null or empty, computed the
        /// same way as the per-field properties above.
        /// </summary>
        private byte UTF8ByteCount(string value, string memberName, int maxCount)
        {
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            else
            {
                UTF8Encoding asciiEncoding = new UTF8Encoding();
                int byteCount = asciiEncoding.GetByteCount(value);

                return (byte)(byteCount & 0xFF);
            }
        }
        

        /// <summary>
        /// Fill Version and Library code.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillVersionAndLibraryCode(MemoryVectorCellDescriptor[] memory, int offset)
        {
            #region Fill version and library code.
            // Each 16-bit field is split little-endian, low byte first. For example, VersionMajor
            // 0x0102 gives 0x02 then 0x01, and any bits above 16 are dropped.
            byte lo = (byte)(HeaderDTO.VersionMajor & 0xFF);
            byte hi = (byte)((HeaderDTO.VersionMajor >> 8) & 0xFF);

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "VersionMajorLo"
            };
            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "VersionMajorHi"
            };

            lo = (byte)(HeaderDTO.VersionMinor & 0xFF);
            hi = (byte)((HeaderDTO.VersionMinor >> 8) & 0xFF);

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "VersionMinorLo"
            };
            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "VersionMinorHi"
            };

            lo = (byte)(HeaderDTO.VersionBuild & 0xFF);
            hi = (byte)((HeaderDTO.VersionBuild >> 8) & 0xFF);

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "VersionBuildLo"
            };
            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "VersionBuildHi"
            };

            // ASCII encoding of this four-letter literal yields 4 bytes, so the length check fails
            // only if the literal's length changes.
            byte[] libCode = Encoding.ASCII.GetBytes("STND");

            if (libCode.Length != 4)
                throw new Exception(HomerProjectBinarySerializer_Res.Exception_FillLibraryCodeBytesAarrayHasInvalidLength);

            // The library code fills header cells 6–9.
            for (int i = 0; i < 4; i++)
            {
                memory[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = libCode[i],
                    Description = "LibraryCode"
                };
            }
            #endregion
            return offset;
        }

        /// <summary>
        /// Fill Rome and Ram vector size.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <param name="projectDTO">Source project.</param>
        /// <returns>New offset.</returns>
        private int FillRomAndRamVectorsSize(MemoryVectorCellDescriptor[] memory, int offset, HomerProjectDTO projectDTO)
        {
            #region Fill Rom and Ram vector size.

            // The ROM size comes from HomerProjectUtils' own calculation over the project, made
            // before any element is written, not from the length of the trimmed array this call
            // returns. BitConverter emits the platform byte order, and only the first four bytes
            // are written.
            byte[] bytes = BitConverter.GetBytes(HomerProjectUtils.CalcRomVectorRealSize(projectDTO));

            for (int i = 0; i < 4; i++)
            {
                memory[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = bytes[i],
                    Description = "RomVectorSizeByte"
                };
            }

            // The RAM size from the correlations manager, in the same four-cell encoding.
            bytes = BitConverter.GetBytes(Correlations.RamVectorRealSize);

            for (int i = 0; i < 4; i++)
            {
                memory[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = bytes[i],
                    Description = "RamVectorSizeByte"
                };
            }
            #endregion
            return offset;
        }

        /// <summary>
        /// Fill system ID.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillSystemId(MemoryVectorCellDescriptor[] memory, int offset)
        {
            // SystemId goes into a fixed 12-byte field. Shorter ids are zero-padded, longer ones
            // are cut after 12 bytes, and a null id gives 12 zeros.
            byte[] sid = new byte[12];
            Array.Clear(sid, 0, 12);

            #region Fill System ID
            if (HeaderDTO.SystemId != null)
            {
                for (int i = 0; i < 12 && i < HeaderDTO.SystemId.Length; i++)
                {
                    sid[i] = HeaderDTO.SystemId[i];
                }
            }

            for (int i = 0; i < 12; i++)
            {
                memory[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = sid[i],
                    Description = "SystemID"
                };
            }
            #endregion
            return offset;
        }

        /// <summary>
        /// Fill country index.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillCountryIndex(MemoryVectorCellDescriptor[] memory, int offset)
        {
            #region Fill country index

            // The country index is written as a 16-bit little-endian pair; bits above 16 are
            // dropped.
            byte lo = (byte)(HeaderDTO.Country & 0xFF);
            byte hi = (byte)((HeaderDTO.Country >> 8) & 0xFF);
            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "CountryIndexLo"
            };
            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "CountryIndexHi"
            };

            #endregion
            return offset;
        }

        /// <summary>
        /// Fill version number of this project.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillVersionNo(MemoryVectorCellDescriptor[] memory, int offset)
        {
            #region Fill version number of project.

            // ProjectVersion is split into two little-endian cells, low byte first.
            byte lo = (byte)(HeaderDTO.ProjectVersion & 0xFF);
            byte hi = (byte)((HeaderDTO.ProjectVersion >> 8) & 0xFF);
            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "VersionyLo"
            };
            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "VersionHi"
            };

            #endregion
            return offset;
        }

        /// <summary>
        /// Fill Longitude.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillLongitude(MemoryVectorCellDescriptor[] memory, int offset)
        {

            #region Fill longitude
            // Only the first four bytes of BitConverter's output are written, in the platform byte
            // order.
            byte[] bytes = BitConverter.GetBytes(HeaderDTO.Longitude);

            for (int i = 0; i < 4; i++)
            {
                memory[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = bytes[i],
                    Description = "LongitudeByte"
                };
            }
            #endregion
            return offset;
        }

        /// <summary>
        /// Fill Latitude.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillLatitude(MemoryVectorCellDescriptor[] memory, int offset)
        {
            #region Fill latitude
            // Same four-cell encoding as FillLongitude.
            byte[] bytes = BitConverter.GetBytes(HeaderDTO.Latitude);

            for (int i = 0; i < 4; i++)
            {
                memory[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = bytes[i],
                    Description = "LatitudeByte"
                };
            }
            #endregion
            return offset;
        }

        /// <summary>
        /// Fill security phone.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillSecurityPhone(MemoryVectorCellDescriptor[] memory, int offset)
        {
            // Each phone block is 20 cells. HeaderDTO.SecurityPhone must be non-null, because its
            // Number is read directly.
            return FillPhoneNumber(HeaderDTO.SecurityPhone.Number, memory, offset);
        }

        /// <summary>
        /// Fill first user phone.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillUser1Phone(MemoryVectorCellDescriptor[] memory, int offset)
        {
            // Same as FillSecurityPhone but for User1Phone. The four user blocks follow one
            // another at cells 60, 80, 100 and 120.
            return FillPhoneNumber(HeaderDTO.User1Phone.Number, memory, offset);
        }

        /// <summary>
        /// Fill second user phone.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillUser2Phone(MemoryVectorCellDescriptor[] memory, int offset)
        {
            return FillPhoneNumber(HeaderDTO.User2Phone.Number, memory, offset);
        }

        /// <summary>
        /// Fill third user phone.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillUser3Phone(MemoryVectorCellDescriptor[] memory, int offset)
        {
            return FillPhoneNumber(HeaderDTO.User3Phone.Number, memory, offset);
        }

        /// <summary>
        /// Fill fourth user phone.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillUser4Phone(MemoryVectorCellDescriptor[] memory, int offset)
        {
            return FillPhoneNumber(HeaderDTO.User4Phone.Number, memory, offset);
        }

        private int FillPhoneNumber(string phoneNumber, MemoryVectorCellDescriptor[] memory, int offset)
        {
            // 0xFF fills every digit slot that no digit reaches, marking where the number ends.
            byte[] array = new byte[20];

            for (int i = 0; i < 20; i++)
                array[i] = 0xFF;

            int index = 0;

            if (!String.IsNullOrEmpty(phoneNumber))
            {
                foreach (Char chr in phoneNumber)
                {
                    // Only ASCII digits are kept, stored as the values 0–9 rather than as
                    // characters; spaces, '+', dashes and brackets are dropped. For example, "+1
                    // (23)" gives 01 02 03 followed by seventeen 0xFF.
                    if (chr >= '0' && chr <= '9')
                    {
                        // At most 19 digits are stored, so the last of the 20 cells is always
                        // 0xFF; digits beyond the nineteenth are dropped.
                        if (index < 19)
                            array[index++] = (byte)(chr - '0');
                    }
                }
            }

            // All 20 cells are always written, so every phone block has a fixed size whatever the
            // input.
            for (int j = 0; j < 20; j++)
            {
                memory[offset++] = new MemoryVectorCellDescriptor
                {
                    Value = array[j],
                    Description = "PhoneDigit"
                };
            }

            return offset;
        }

        /// <summary>
        /// Fill UTC time zone.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillUTCTimeZone(MemoryVectorCellDescriptor[] memory, int offset)
        {
            
            #region Fill UTC time zone
            // Only the zone's base offset is stored; summer time is carried by the separate
            // IsSummerTimeUsed flag. HeaderDTO.UTCZone must be non-null.
            double utcZoneInMinutes = HeaderDTO.UTCZone.BaseUtcOffset.TotalMinutes;

            // Minutes are truncated to a signed 16-bit value and split little-endian. For example,
            // +05:30 gives 330 = 0x014A, written as 0x4A, 0x01, and −05:00 gives −300 = 0xFED4,
            // written as 0xD4, 0xFE.
            short utcOffset = (short) utcZoneInMinutes;

            byte lo = (byte)(utcOffset & 0xFF);
            byte hi = (byte)((utcOffset >> 8) & 0xFF);

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "UTCOffsetLo"
            };
            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "UTCOffsetHi"
            };

            #endregion
            return offset;
        }

        /// <summary>
        /// Fill IsSummerTimeUsed flag.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillIsSummerTimeUsed(MemoryVectorCellDescriptor[] memory, int offset)
        {
            #region Fill IsSummerTimeUsed flag

            // One cell: 1 when summer time is used, otherwise 0.
            byte value = (byte)(HeaderDTO.IsSummerTimeUsed ? 1 : 0);

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = value,
                Description = "IsSummerTimeUsed"
            };

            #endregion
            return offset;
        }

        /// <summary>
        /// Fill temperature unit index.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillTemperatureUnit(MemoryVectorCellDescriptor[] memory, int offset)
        {
            #region Fill temperature unit
            // The unit's numeric value, truncated to one byte.
            byte temperatureUnit = (byte)HeaderDTO.TemperatureUnit;

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = temperatureUnit,
                Description = "TemperatureUnit"
            };

            #endregion
            return offset;
        }

        /// <summary>
        /// Fill Length unit  index.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillLengthUnit(MemoryVectorCellDescriptor[] memory, int offset)
        {
            #region Fill length unit

            // The unit byte is followed by a zero spacer, so this field takes two cells (144–145).
            byte lengthUnit = (byte)HeaderDTO.LengthUnit;

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lengthUnit,
                Description = "LengthUnit"
            };

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = 0,
                Description = "Space"
            };

            #endregion
            return offset;
        }

        /// <summary>
        /// Fill update date.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillUpdateDate(MemoryVectorCellDescriptor[] memory, int offset)
        {
            // Stamps the caller's header DTO with the current local time as a side effect, so its
            // UpdateDate changes on every serialization, including the byte-array variant.
            HeaderDTO.UpdateDate = DateTime.Now;
            // Stores the eight bytes of DateTime.Ticks in the platform byte order.
            byte[] bytes = BitConverter.GetBytes(HeaderDTO.UpdateDate.Value.Ticks);

            for (int i = 0; i < 8; i++)
            {
                memory[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = bytes[i],
                    Description = "UpdateDateByte"
                };
            }

            return offset;
        }

        /// <summary>
        /// Fill email of user.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillUserEmail(MemoryVectorCellDescriptor[] memory, int offset)
        {
            // The user email goes into a 41-byte field plus a zero spacer, 42 cells in all.
            return FillPCBString(HeaderDTO.Email, memory, offset, true);
        }

        /// <summary>
        /// Fill Homer server address.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillHomerServerAddress(MemoryVectorCellDescriptor[] memory, int offset)
        {
            // Same 42-cell layout as the user email.
            return FillPCBString(HeaderDTO.HomerServerAddress, memory, offset, true);
        }

        /// <summary>
        /// Fill installer phone.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillInstallerPhone(MemoryVectorCellDescriptor[] memory, int offset)
        {
            // A 20-cell phone block for the installer. HeaderDTO.InstallerPhone must be non-null.
            return FillPhoneNumber(HeaderDTO.InstallerPhone.Number, memory, offset);
        }

        /// <summary>
        /// Fill installer email.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillInstallerEmail(MemoryVectorCellDescriptor[] memory, int offset)
        {
            // Same 42-cell layout as the user email.
            return FillPCBString(HeaderDTO.InstallerEmail, memory, offset, true);
        }

        /// <summary>
        /// Fill PCBStrin.
        /// </summary>
        /// <param name="str">String to fill.</param>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillPCBString(string str, MemoryVectorCellDescriptor[] memory, int offset, bool spaceFill)
        {
            // Starts from 41 zero bytes, so any unused tail stays 0; a string of up to 40
            // characters is always followed by at least one zero.
            byte[] chars = new byte[41];
            for (int i = 0; i < 41; i++)
                chars[i] = 0;

            #region Fill string

            int index = 0;
            if (!string.IsNullOrEmpty(str))
            {
                // Each UTF-16 char is cast to a byte, keeping only its low 8 bits. ASCII text is
                // stored unchanged, while for example U+0142 becomes 0x42.
                foreach (char chr in str)
                {
                    byte b = (byte)chr;
                    chars[index++] = b;
                }
            }

            // All 41 cells are written, whatever the string's length.
            for (int i = 0; i < 41; i++)
            {
                memory[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = chars[i],
                    Description = "StringChar"
                };
            }
            // With spaceFill an extra zero cell follows, giving 42 cells; every caller in this
            // file passes true.
            if (spaceFill)
            {
                // Put space after string
                memory[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = 0,
                    Description = "Space"
                };
            }

            #endregion
            return offset;
        }

        /// <summary>
        /// Fill project name  name of MemoryVectorCellDescriptor.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillProjectName(string str, MemoryVectorCellDescriptor[] memory, int offset)
        {
            // Remembers where the field starts, so the padding below can be measured from that
            // point.
            int projectNameStartOffset = offset;

            #region Fill string
            // The name is read from HeaderDTO.ProjectName, which is the same value the caller
            // passes as str.
            if (!string.IsNullOrEmpty(HeaderDTO.ProjectName))
            {
                // Encoding.Unicode is UTF-16 little-endian with no byte-order mark from GetBytes,
                // so most characters take two bytes. For example, "Home" gives 8 bytes.
                byte[] chars = Encoding.Unicode.GetBytes(HeaderDTO.ProjectName);
                
                foreach (byte chr in chars)
                {
                    memory[offset++] = new MemoryVectorCellDescriptor()
                    {
                        Value = chr,
                        Description = "UTF8_Byte"
                    };
                }
            }

            // 128 is the size of string + flag
            if ((offset - projectNameStartOffset) < 128)
            {
                // Pads with zeros up to 128 cells from the start, so "Home" is followed by 120
                // zeros. A name whose bytes already reach 128 gets no padding and is not cut, so
                // it takes more than 128 cells.
                for (int i = (offset - projectNameStartOffset); i < 128; i++)
                {
                    memory[offset++] = new MemoryVectorCellDescriptor()
                    {
                        Value = (byte)0x00,
                        Description = "UTF8_Byte"
                    };
                }
            }

            #endregion
            return offset;
        }

        /// <summary>
        /// Fill project name  name of MemoryVectorCellDescriptor.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillProjectName(MemoryVectorCellDescriptor[] memory, int offset)
        {
            // This layout is 127 cells with one byte per char (its low 8 bits), zero-padded;
            // SerializeHeader calls the other overload.
            byte[] chars = new byte[127];
            for (int i = 0; i < 127; i++)
                chars[i] = 0;

            #region Fill string

            int index = 0;
            if (!string.IsNullOrEmpty(HeaderDTO.ProjectName))
            {
                foreach (char chr in HeaderDTO.ProjectName)
                {
                    byte b = (byte)chr;
                    chars[index++] = b;
                }
            }

            for (int i = 0; i < 127; i++)
            {
                memory[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = chars[i],
                    Description = "StringChar"
                };
            }

            #endregion
            return offset;
        }

        /// <summary>
        /// Fill string as array of bytes with count specified in the parameter.
        /// </summary>
        /// <param name="str">String to fill.</param>
        /// <param name="count">Count of string.</param>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillHCString(string str, int count, MemoryVectorCellDescriptor[] memory, int offset)
        {
            #region Fill count

            // The count byte is taken from the caller, not recomputed from str. The callers pass
            // the matching *AsUTF8ByteCount property, so for strings up to 255 UTF-8 bytes it
            // equals the number of bytes written below.
            byte lo = (byte)(count);

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "UTF8BytesCount"
            };

            #endregion

            #region Fill bytes

            // A null or empty string writes only the count byte, which is then 0.
            if (!string.IsNullOrEmpty(str))
            {
                // For example, "Zürich" encodes to 7 bytes because 'ü' takes two, giving a count
                // byte of 7 followed by 7 cells.
                byte[] ary = new UTF8Encoding().GetBytes(str);

                foreach (byte b in ary)
                {
                    memory[offset++] = new MemoryVectorCellDescriptor()
                    {
                        Value = b,
                        Description = "UTF8_Byte"
                    };
                }
            }
            #endregion
            return offset;
        }

        /// <summary>
        /// Fill Utc zone ID.
        /// </summary>
        /// <param name="memory">Destination memory.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int FillUTCTimeZoneId(MemoryVectorCellDescriptor[] memory, int offset)
        {
            // Counts the zones listed before the match in TimeZoneInfo.GetSystemTimeZones(). The
            // stored value is therefore a position in the serializing machine's zone list, and if
            // no zone matches, counter ends equal to the number of zones.
            int counter = 0;
            foreach (TimeZoneInfo timeZoneInfo in TimeZoneInfo.GetSystemTimeZones())
            {
                if (timeZoneInfo.Equals(HeaderDTO.UTCZone))
                    break;

                counter++;
            }

            int i = counter;

            // The index is written as four little-endian cells. For example, position 37 (0x25)
            // gives 25 00 00 00.
            byte v0 = (byte)((i & 0x000000FF));
            byte v1 = (byte)((i & 0x0000FF00) >> 8);
            byte v2 = (byte)((i & 0x00FF0000) >> 16);
            byte v3 = (byte)((i & 0xFF000000) >> 24);

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = v0,
                Description = "UtcTimeZoneHashLoLo"
            };

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = v1,
                Description = "UtcTimeZoneHashLoHi"
            };

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = v2,
                Description = "UtcTimeZoneHashHiLo"
            };

            memory[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = v3,
                Description = "UtcTimeZoneHashHiHi"
            };

            return offset;
        }
        #endregion - Serialize header -

        #region - Serialize Rom elements -

        #region - Common part of all objects -

        /// <summary>
        /// Serialize standard rom object properties.
        /// </summary>
        /// <param name="prop">Standard properties DTO.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>Count of added cells.</returns>
        /// <exception cref="System.Exception">Bad node ID format.</exception>
        private int SerializeStandardRomObjectProperties(StandardRomObjectPropertiesDTO prop, int offset)
        {
            #region Standard Rom object properties.
            // The protocol value comes from MemCellHelper and, like every field below, is written
            // as a 16-bit little-endian pair.
            int protocolValue = MemCellHelper.GetProtocolValue(prop.Protocol);
            byte lo = (byte)(protocolValue & 0x00FF);
            byte hi = (byte)((protocolValue & 0xFF00) >> 8);

            int size = 0;

            // FirstCell marks the cell that begins an object in the image.
            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "ProtocolLo",
                FirstCell = true
            };
            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "ProtocolHi"
            };

            // Class, RouterID, NetworkID, ObjectId, ParentId, Preset and Tag follow in this order,
            // two cells each, so the fixed part of the block is 16 cells.
            lo = (byte)(prop.Class & 0xFF);
            hi = (byte)((prop.Class >> 8) & 0xFF);

            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "ClassLo"
            };
            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "ClassHi"
            };

            lo = (byte)(prop.RouterID & 0xFF);
            hi = (byte)((prop.RouterID >> 8) & 0xFF);

            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "RouterIdLo"
            };
            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "RouterIdHi"
            };

            lo = (byte)(prop.NetworkID & 0xFF);
            hi = (byte)((prop.NetworkID >> 8) & 0xFF);

            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "NetworkIdLo"
            };
            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "NetworkIdHi"
            };

            lo = (byte)(prop.ObjectId & 0xFF);
            hi = (byte)((prop.ObjectId >> 8) & 0xFF);

            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "ObjectIdLo"
            };
            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "ObjectIdHi"
            };

            lo = (byte)(prop.ParentId & 0xFF);
            hi = (byte)((prop.ParentId >> 8) & 0xFF);

            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "ParentIdLo"
            };
            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "ParentIdHi"
            };

            lo = (byte)(prop.Preset & 0xFF);
            hi = (byte)((prop.Preset >> 8) & 0xFF);

            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "PresetLo"
            };
            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "PresetHi"
            };

            lo = (byte)(prop.Tag & 0xFF);
            hi = (byte)((prop.Tag >> 8) & 0xFF);

            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "TagLo"
            };
            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "TagHi"
            };

            // Node id
            if ((prop.NodeID is Int32) || (prop.NodeID == null))
            {
                // An int or null node id is written as two cells, with null treated as 0. size
                // records how many cells the node id took.
                size = 2;

                int nodeID = prop.NodeID == null ? 0 : (int)prop.NodeID;

                lo = (byte)(nodeID & 0xFF);
                hi = (byte)((nodeID >> 8) & 0xFF);

                RomVector[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = lo,
                    Description = "NodeIdLo"
                };

                RomVector[offset++] = new MemoryVectorCellDescriptor()
                {
                    Value = hi,
                    Description = "NodeIdHi"
                };
            }
            else
            {
                // Any other node id must be a byte array, written as-is with one cell per byte; a
                // value of another type fails the cast with InvalidCastException.
                byte[] arr = (byte[])prop.NodeID;

                size = arr.Length;

                int index = 0;
                foreach (byte b in arr)
                {
                    RomVector[offset++] = new MemoryVectorCellDescriptor()
                    {
                        Value = b,
                        Description = "NodeId" + (index++)
                    };
                }
            }
            #endregion

            // Returns HomerProjectUtils' count for a block whose node id is size bytes long, not a
            // count taken from offset.
            return HomerProjectUtils.GetStandardRomObjectPropertiesByteCount(size);
        }
        #endregion

        #region - Serialize floor -
        /// <summary>
        /// Serialize floor.
        /// </summary>
        /// <param name="floorDTO">Source floor DTO.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>Count of added cells.</returns>
        /// <exception cref="System.Exception">Cell count should be even.</exception>
        private int SerializeFloor(HomerFloorDTO floorDTO, int offset)
        {
            // The size comes from HomerProjectUtils and is also what this method returns, so it
            // decides where the next element begins.
            int floorRealByteCount = HomerProjectUtils.GetFloorRealByteCount(floorDTO);

            // ROM element sizes must be even; an odd size throws before anything is written.
            if (floorRealByteCount % 2 != 0)
            {
                throw new Exception(HomerProjectBinarySerializer_Res.Exception_ObjectSavedInToROMHasToHaveStructure);
            }

            // offset + size >= 0x10000 throws, so an element can end at cell 0xFFFE at most.
            if ((offset + floorRealByteCount) >= 0x10000)
            {
                throw new MemVectorSizeOverflowException(FlashProgrammingViewModel_Res.UIMessage_RomVectorTooSmallToContaintProject);
            }

            offset += SerializeStandardRomObjectProperties(floorDTO.StandardRomObjectPropertiesDTO, offset);

            // Also I added rom fill which isn't used in hardware
            if (HomerProjectUtils.GetFloorByteCount(floorDTO) % 2 != 0)
            {
                // When GetFloorByteCount is odd, one zero "EvenFill" cell is appended after the
                // standard properties.
                RomVector[offset++] = new MemoryVectorCellDescriptor
                {
                    Value = 0,
                    Description = "EvenFill"
                };
            }
            
            return floorRealByteCount;
        }
        #endregion

        #region - Serialize room -
        /// <summary>
        /// Serialize room.
        /// </summary>
        /// <param name="roomDTO">Source room DTO.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>Count of added cells.</returns>
        /// <exception cref="System.Exception">Cell count should be even.</exception>
        private int SerializeRoom(HomerRoomDTO roomDTO, int offset)
        {
            // Same checks and layout as SerializeFloor, with sizes taken from the room-specific
            // HomerProjectUtils methods.
            int roomRealByteCount = HomerProjectUtils.GetRoomRealByteCount(roomDTO);

            if (roomRealByteCount % 2 != 0)
            {
                throw new Exception(HomerProjectBinarySerializer_Res.Exception_ObjectSavedInToROMHasToHaveStructure);
            }

            if ((offset + roomRealByteCount) >= 0x10000)
            {
                throw new MemVectorSizeOverflowException(FlashProgrammingViewModel_Res.UIMessage_RomVectorTooSmallToContaintProject);
            }

            offset += SerializeStandardRomObjectProperties(roomDTO.StandardRomObjectPropertiesDTO, offset);

            // Also I added rom fill which isn't used in hardware
            if (HomerProjectUtils.GetRoomByteCount(roomDTO) % 2 != 0)
            {
                // When GetRoomByteCount is odd, one zero "EvenFill" cell is appended after the
                // standard properties.
                RomVector[offset++] = new MemoryVectorCellDescriptor
                {
                    Value = 0,
                    Description = "EvenFill"
                };
            }

            return roomRealByteCount;
        }
        #endregion

        #region - Serialize mobile display -
        /// <summary>
        /// Serialize mobile display.
        /// </summary>
        /// <param name="mobileGridDTO">Source MobilDisplay DTO.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>Count of added cells.</returns>
        /// <exception cref="System.Exception">Cell count should be even.</exception>
        private int SerializeMobileGrid(HomerMobileDisplayDTO mobileGridDTO, int offset)
        {
            // The same evenness and bounds checks apply, with the size from
            // GetMobileGridRealByteCount.
            int mobileGridRealByteCount = HomerProjectUtils.GetMobileGridRealByteCount(mobileGridDTO);

            if (mobileGridRealByteCount % 2 != 0)
            {
                throw new Exception(HomerProjectBinarySerializer_Res.Exception_ObjectSavedInToROMHasToHaveStructure);
            }

            if ((offset + mobileGridRealByteCount) >= 0x10000)
            {
                throw new MemVectorSizeOverflowException(FlashProgrammingViewModel_Res.UIMessage_RomVectorTooSmallToContaintProject);
            }

            StandardRomObjectPropertiesDTO standProp = mobileGridDTO.StandardRomObjectPropertiesDTO;

            offset += SerializeStandardRomObjectProperties(standProp, offset);

            #region Serialize positions
            // The grid position follows the standard properties as two 16-bit little-endian
            // values, X then Y.
            byte lo = (byte)(standProp.PosX & 0xFF);
            byte hi = (byte)((standProp.PosX >> 8) & 0xFF);

            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "PosXLo"
            };
            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "PosXHi"
            };

            lo = (byte)(standProp.PosY & 0xFF);
            hi = (byte)((standProp.PosY >> 8) & 0xFF);

            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = lo,
                Description = "PosYLo"
            };
            RomVector[offset++] = new MemoryVectorCellDescriptor()
            {
                Value = hi,
                Description = "PosYHi"
            };

            #endregion

            #region Serialize Properties
            // Column and row counts go through SerializeCell as one-byte cells. Convert.ToByte
            // throws if the value does not fit in 0–255, and the result is widened to a short
            // before it is turned into bytes.
            offset = SerializeCell(
              "ColumnCount",
              "Number of columns.",
              MEMCellSize.Byte,
              BitConverter.GetBytes((short)Convert.ToByte(mobileGridDTO.ColumnCount)), offset);

            offset = SerializeCell(
            "RowCount",
            "Number of rows.",
            MEMCellSize.Byte,
              BitConverter.GetBytes((short)Convert.ToByte(mobileGridDTO.RowCount)), offset);

            // The description text is written as UTF-16 little-endian bytes in an Array8 cell, and
            // only when it is non-null. The returned size from GetMobileGridRealByteCount is the
            // same either way.
            if (mobileGridDTO.DescriptionText != null)
            {
                offset = SerializeCell(
             "DescriptionText",
             "Name of grid",
             MEMCellSize.Array8,
                  Encoding.Unicode.GetBytes(mobileGridDTO.DescriptionText), offset);
            }
            #endregion

            return mobileGridRealByteCount;
        }
        #endregion

        #region - Serialize Vector Element -

        /// <summary>
        /// Serialize given cell.
        /// </summary>
        /// <param name="name">Name of cell.</param>
        /// <param name="description">Description.</param>
        /// <param name="size">Cell size.</param>
        /// <param name="value">Value.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>New offset.</returns>
        private int SerializeCell(string name, string description, MEMCellSize size, byte[] value, int offset)
        {
            // Wraps the raw bytes in a MEMCellData, so MemCellHelper can turn them into the same
            // string form that vector element cells carry.
            MEMCellData faultCellData = new MEMCellData()
            {
                CellSize = size,
                Description = new XmlLocalString { DefaultPhrase = description },
                Value = value,
                Name = new XmlLocalString { DefaultPhrase = name }
            };

            MemCellDTO cellDTOFaultReset = new MemCellDTO()
            {
                CellName = faultCellData.Name.DefaultPhrase,
                CellValue = MemCellHelper.MemCellValueToString(faultCellData)
            };

            // SerializeMemCell then turns that string back into cells. Grid properties and vector
            // element cells thus pass through one conversion path and get "<name>_Byte_<i>"
            // descriptions.
            offset = SerializeMemCell(cellDTOFaultReset.CellValue, faultCellData.CellSize, offset, cellDTOFaultReset.CellName);
            return offset;
        }


        /// <summary>
        /// Serialize vector element DTO.
        /// </summary>
        /// <param name="veDTO">Vector element DTO</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <returns>Count of added cells.</returns>
        private int SerializeVectorElement(HomerVectorElementDTO veDTO, int offset)
        {
            // The DTO's ObjectId must be a key in IdsToReferences that maps to a VEInVDProperties.
            // The element's byte count and cell definitions come from that vector element, not
            // from the DTO.
            VEInVDProperties veSource = (VEInVDProperties)this.Correlations.IdsToReferences[veDTO.StandardRomObjectPropertiesDTO.ObjectId];
            int veByteCount = HomerProjectUtils.GetVectorElementByteCount(veSource.VE);

            if (veByteCount % 2 != 0)
            {
                throw new Exception(HomerProjectBinarySerializer_Res.Exception_ObjectSavedInToROMHasToHaveStructure);
            }

            if ((offset + veByteCount) >= 0x10000)
            {
                throw new MemVectorSizeOverflowException(FlashProgrammingViewModel_Res.UIMessage_RomVectorTooSmallToContaintProject);
            }

            // Start of this element, kept so connection patches can find ROM cells by their offset
            // within the element.
            int beginningOffset = offset;
            offset += SerializeStandardRomObjectProperties(veDTO.StandardRomObjectPropertiesDTO, offset);

            foreach (MemCellDTO cellDTO in veDTO.MemCells)
            {
                // The ROM cell definition is looked up by the DTO cell's name, to get its size and
                // Id.
                MEMCellData realMemCell = veSource.VE.GetROMCell(cellDTO.CellName);

                // Selects the Input sub-elements whose MemCellId equals this ROM cell's Id.
                var conx = from vse in veSource.VE.VectorSubElements where vse.Type == VectorSubElementType.Input && vse.MemCellId.HasValue == true && vse.MemCellId.Equals(realMemCell.Id) select vse;
                
                string cellValue = cellDTO.CellValue;

                // A ROM cell bound to at least one input is written as "0", and its stored value
                // is ignored.
                if (conx.Count() > 0)
                {
                    cellValue = "0";
                }

                // Cells are written in the order of veDTO.MemCells, each taking as many cells as
                // MemCellHelper produces for its size.
                offset = SerializeMemCell(cellValue, realMemCell.CellSize, offset, cellDTO.CellName);
            }

            foreach (ConnectionDTO conn in veDTO.Connections)
            {
                // The connection's target object must also be registered in IdsToReferences as a
                // VEInVDProperties.
                VEInVDProperties veTarget = (VEInVDProperties)this.Correlations.IdsToReferences[conn.TargetObjectId];

                // The RAM address is the target object's base in RamIndexTable plus the byte
                // offset of the target RAM cell within that element. For example, base 0x0120 and
                // offset 6 give 0x0126.
                int ramIndex = RamIndexTable[veTarget.StandardROMObjectProperties.ObjectId];
                ramIndex = ramIndex + veTarget.VE.CalcRAMCellOffsetInBytes(veTarget.VE.GetRAMCell(conn.TargetCellName).Id);
                // The ROM cell to patch is located from the element's start plus the source ROM
                // cell's byte offset, not from the running offset.
                int realOffset = beginningOffset + veSource.VE.CalcROMCellOffsetInBytes(veSource.VE.GetROMCell(conn.SourceCellName).Id);

                // Only the low 16 bits are stored, little-endian, so 0x0126 gives 0x26 then 0x01.
                byte v0 = (byte)((ramIndex & 0x00FF));
                byte v1 = (byte)((ramIndex & 0xFF00) >> 8);

                // Overwrites the values of cells already written by the mem-cell loop, so both
                // cells must be non-null at this point. Each description gains "_On_<target
                // id>_<target cell>".
                RomVector[realOffset].Value = v0;
                RomVector[realOffset].Description += "_On_" + conn.TargetObjectId + "_" + conn.TargetCellName;
                RomVector[realOffset + 1].Value = v1;
                RomVector[realOffset + 1].Description += "_On_" + conn.TargetObjectId + "_" + conn.TargetCellName;
            }

            // Returns the VE definition's byte count, which decides where the next element starts.
            return veByteCount;
        }

        /// <summary>
        /// Serialize given mem cell.
        /// </summary>
        /// <param name="cellValue">Cell value.</param>
        /// <param name="cellSize">Cell size.</param>
        /// <param name="offset">Offset in Rom vector where the object should be written.</param>
        /// <param name="cellName">Name of cell.</param>
        /// <returns>New offset.</returns>
        private int SerializeMemCell(string cellValue, MEMCellSize cellSize, int offset, string cellName)
        {
            // MemCellHelper parses the string into cells sized for cellSize, and the array's
            // length decides how far offset moves.
            MemoryVectorCellDescriptor[] cellAry = MemCellHelper.MemCellStringRepresentationAsCellDescriptorArray(cellValue, cellSize);

            for (int i = 0; i < cellAry.Length; i++)
            {
                // Each cell's description is replaced with "<name>_Byte_<i>", for example
                // "ColumnCount_Byte_0".
                cellAry[i].Description = cellName + "_Byte_" + i;
                RomVector[offset++] = cellAry[i];
            }

            return offset;
        }
        #endregion
        #endregion
    }
}
