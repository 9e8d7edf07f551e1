/*
 * Holds the header of a project as plain settable properties, with Clear as the single place that
 * sets their defaults and the constructor relying on it. CloneAsHomerRomHeaderDTO starts from a
 * shallow MemberwiseClone and then rebuilds the phones, the notes list and the system id, so
 * changing the clone's nested objects leaves the original untouched. A reference-typed property
 * added later needs handling both in Clear and in the clone method, or new headers would start
 * with null and clones would share it with the original.
 */
using System;
using System.Collections.Generic;
using VelviBex.CommonData;

namespace VelviBex.IL
{
    /// <summary>
    /// Header of a project: owner, installer, location, phones, units and the version of the
    /// program that saved it.
    /// </summary>
    public class HomerRomHeaderDTO
    {
        /// <summary>
        /// Starts cleared, so the phones, notes and system id are never null.
        /// </summary>
        public HomerRomHeaderDTO()
        {
            // A default given only in Clear also applies to every newly built header, because
            // construction goes through the same method.
            Clear();
        }

        public byte VersionMajor { get; set; }
        public byte VersionMinor { get; set; }
        public byte VersionBuild { get; set; }
        public int ProjectVersion { get; set; }
        public string ProjectName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Street { get; set; }
        public string PostCode { get; set; }
        public string City { get; set; }
        public int Country { get; set; }
        public HomerUserDTO SecurityPhone { get; set; }
        public HomerUserDTO User1Phone { get; set; }
        public HomerUserDTO User2Phone { get; set; }
        public HomerUserDTO User3Phone { get; set; }
        public HomerUserDTO User4Phone { get; set; }
        public List<HomerNoteDTO> Notes { get; set; }
        public float Longitude { get; set; }
        public float Latitude { get; set; }
        public TimeZoneInfo UTCZone { get; set; }
        public bool IsSummerTimeUsed { get; set; }
        public TemperatureUnits TemperatureUnit { get; set; }
        public LengthUnits LengthUnit { get; set; }
        /// <summary>
        /// Nothing here keeps DayStartTime before DayEndTime; only Clear sets them, to 6:00 and
        /// 22:00.
        /// </summary>
        public TimeSpan DayEndTime { get; set; }
        public TimeSpan DayStartTime { get; set; }
        public string HomerServerAddress { get; set; }
        /// <summary>
        /// The setter takes an array of any length or null; only Clear fixes it at 12 bytes.
        /// </summary>
        public byte[] SystemId { get; set; }
        public string InstallerFirstName { get; set; }
        public string InstallerLastName { get; set; }
        public string InstallerCompany { get; set; }
        public HomerUserDTO InstallerPhone { get; set; }
        public string InstallerEmail { get; set; }
        /// <summary>
        /// Null means no update date is recorded; Clear puts it back to null.
        /// </summary>
        public DateTime? UpdateDate { get; set; }

        /// <summary>
        /// Resets every field: empty texts, new empty phones and notes, a zeroed 12-byte system id,
        /// the local time zone, a day from 6:00 to 22:00 and the first unit of each kind.
        /// </summary>
        public void Clear()
        {
            VersionMajor = 0;
            VersionMinor = 0;
            VersionBuild = 0;
            ProjectVersion = 0;
            ProjectName = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Email = string.Empty;
            Street = string.Empty;
            PostCode = string.Empty;
            City = string.Empty;
            Country = 0;
            SecurityPhone = new HomerUserDTO();
            User1Phone = new HomerUserDTO();
            User2Phone = new HomerUserDTO();
            User3Phone = new HomerUserDTO();
            User4Phone = new HomerUserDTO();
            Notes = new List<HomerNoteDTO>();
            Longitude = 0;
            Latitude = 0;
            // The default comes from the machine that runs Clear, so headers created on machines
            // in different zones start with different values.
            UTCZone = TimeZoneInfo.Local;
            IsSummerTimeUsed = false;
            TemperatureUnit = default(TemperatureUnits);
            LengthUnit = default(LengthUnits);
            DayStartTime = new TimeSpan(6, 0, 0);
            DayEndTime = new TimeSpan(22, 0, 0);
            HomerServerAddress = string.Empty;
            SystemId = new byte[12];
            InstallerFirstName = string.Empty;
            InstallerLastName = string.Empty;
            InstallerCompany = string.Empty;
            InstallerPhone = new HomerUserDTO();
            InstallerEmail = string.Empty;
            UpdateDate = null;
        }

        /// <summary>
        /// Deep copy: phones, notes and the system id are copied, not shared.
        /// </summary>
        public HomerRomHeaderDTO CloneAsHomerRomHeaderDTO()
        {
            // MemberwiseClone copies the value fields and shares every reference, including the
            // strings and the time zone; the lines below replace the shared objects that can be
            // changed in place.
            HomerRomHeaderDTO clone = (HomerRomHeaderDTO)MemberwiseClone();
            clone.SecurityPhone = ClonePhone(SecurityPhone);
            clone.User1Phone = ClonePhone(User1Phone);
            clone.User2Phone = ClonePhone(User2Phone);
            clone.User3Phone = ClonePhone(User3Phone);
            clone.User4Phone = ClonePhone(User4Phone);
            clone.InstallerPhone = ClonePhone(InstallerPhone);
            // Cloning a byte array copies its values, so the copy is independent; a null id stays
            // null.
            clone.SystemId = SystemId == null ? null : (byte[])SystemId.Clone();
            // The clone always gets a list: an original with null Notes yields a clone with an
            // empty list.
            clone.Notes = new List<HomerNoteDTO>();
            if (Notes != null)
            {
                foreach (HomerNoteDTO note in Notes)
                {
                    // Only Date and Text are carried into each new note.
                    clone.Notes.Add(new HomerNoteDTO() { Date = note.Date, Text = note.Text });
                }
            }
            return clone;
        }

        /// <summary>
        /// A null phone stays null rather than becoming an empty one, so the clone keeps the
        /// original's nulls; only Name and Number are copied.
        /// </summary>
        private static HomerUserDTO ClonePhone(HomerUserDTO phone)
        {
            return phone == null ? null : new HomerUserDTO() { Name = phone.Name, Number = phone.Number };
        }
    }
}
