/*
 * Wraps a HomerRomHeaderDTO as an editable header model. Every public header property reads and
 * writes straight through to the private HeaderDTO, so the object keeps no header values of its
 * own. Validation follows the IDataErrorInfo pattern: the indexer passes a property name to
 * GetValidationError, which routes it to a per-property check that returns a message or null.
 * IsValid runs that lookup for each key in ValidatedProperties. Length limits come from the
 * ValidatedProperties table and coordinate limits from LON_BOUND and LAT_BOUND. Cloning and
 * AssignHomerRomHeaderDTO put in place a DTO obtained from CloneAsHomerRomHeaderDTO, while the
 * CorrelationsManager reference is passed on unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using VelviBex.CommonData;
using VelviBex.IL;

namespace VelviBex.Model
{
    internal class HomeDrawingRomHeader : IDataErrorInfo, ICloneable
    {
        /// <summary>
        /// Inclusive limit in degrees for Longitude. Values from -180 to 180 pass
        /// ValidateLongitude; 180.5 gets the exceed message.
        /// </summary>
        private const int LON_BOUND = 180;

        /// <summary>
        /// Inclusive limit in degrees for Latitude, checked the same way as LON_BOUND. For example,
        /// -70 passes and -70.1 gets the less-than message.
        /// </summary>
        private const int LAT_BOUND = 70;

        /// <summary>
        /// A null manager is rejected first. HeaderDTO must be assigned before Clear runs, because
        /// Clear dereferences it. The manager is kept only so CloneAsHomeDrawingRomHeader can hand
        /// it to the copy.
        /// </summary>
        public HomeDrawingRomHeader(CorrelationsManager corrManager)
        {
            if (corrManager == null) throw new ArgumentNullException("corrManager");

            HeaderDTO = new HomerRomHeaderDTO();
            Clear();
            Correlations = corrManager;
        }

        #region  Clear()
        /// <summary>
        /// Resets header values by delegating to the DTO's own Clear. The CorrelationsManager
        /// reference stays as it is.
        /// </summary>
        public void Clear()
        {
            this.HeaderDTO.Clear();
        }
        #endregion  Clear()


        #region indexer[]
        /// <summary>
        /// IDataErrorInfo per-property error. Returns the message from GetValidationError, or null
        /// when the property is valid or has no check.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }
        #endregion indexer[]

        #region Error
        /// <summary>
        /// The object-level IDataErrorInfo error is always null, so callers see problems only
        /// through the indexer or IsValid.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }
        #endregion Error

        #region properties of header

        /// <summary>
        /// Each header property below passes straight through to the matching HeaderDTO member.
        /// Replacing HeaderDTO through AssignHomerRomHeaderDTO changes what all of them return.
        /// </summary>
        public int ProjectVersion
        {
            get
            {
                return HeaderDTO.ProjectVersion;
            }
            set
            {
                HeaderDTO.ProjectVersion = value;
            }
        }

        public string ProjectName
        {
            get
            {
                return HeaderDTO.ProjectName;
            }
            set
            {
                HeaderDTO.ProjectName = value;
            }
        }

        public string FirstName
        {
            get
            {
                return HeaderDTO.FirstName;
            }
            set
            {
                HeaderDTO.FirstName = value;
            }
        }

        public string LastName
        {
            get
            {
                return HeaderDTO.LastName;
            }
            set
            {
                HeaderDTO.LastName = value;
            }
        }

        public string Email
        {
            get
            {
                return HeaderDTO.Email;
            }
            set
            {
                HeaderDTO.Email = value;
            }
        }

        public string Street
        {
            get
            {
                return HeaderDTO.Street;
            }
            set
            {
                HeaderDTO.Street = value;
            }
        }

        public string PostCode
        {
            get
            {
                return HeaderDTO.PostCode;
            }
            set
            {
                HeaderDTO.PostCode = value;
            }
        }

        public string City
        {
            get
            {
                return HeaderDTO.City;
            }
            set
            {
                HeaderDTO.City = value;
            }
        }

        public int Country
        {
            get
            {
                return HeaderDTO.Country;
            }
            set
            {
                HeaderDTO.Country = value;
            }
        }


        /// <summary>
        /// The phone entries are HomerUserDTO objects whose Number and Name feed ValidateUserPhone.
        /// Only SecurityPhone, User1Phone and User2Phone have cases in GetValidationError.
        /// </summary>
        public HomerUserDTO SecurityPhone
        {
            get
            {
                return HeaderDTO.SecurityPhone;
            }
            set
            {
                HeaderDTO.SecurityPhone = value;
            }
        }

        public HomerUserDTO User1Phone
        {
            get
            {
                return HeaderDTO.User1Phone;
            }
            set
            {
                HeaderDTO.User1Phone = value;
            }
        }

        public HomerUserDTO User2Phone
        {
            get
            {
                return HeaderDTO.User2Phone;
            }
            set
            {
                HeaderDTO.User2Phone = value;
            }
        }

        public HomerUserDTO User3Phone
        {
            get
            {
                return HeaderDTO.User3Phone;
            }
            set
            {
                HeaderDTO.User3Phone = value;
            }
        }

        public HomerUserDTO User4Phone
        {
            get
            {
                return HeaderDTO.User4Phone;
            }
            set
            {
                HeaderDTO.User4Phone = value;
            }
        }

        public List<HomerNoteDTO> Notes
        {
            get
            {
                return HeaderDTO.Notes;
            }
            set
            {
                HeaderDTO.Notes = value;
            }
        }

        /// <summary>
        /// Checked against -LON_BOUND..LON_BOUND, inclusive, by ValidateLongitude.
        /// </summary>
        public float Longitude
        {
            get
            {
                return HeaderDTO.Longitude;
            }
            set
            {
                HeaderDTO.Longitude = value;
            }
        }

        /// <summary>
        /// Checked against -LAT_BOUND..LAT_BOUND, inclusive, by ValidateLatitude.
        /// </summary>
        public float Latitude
        {
            get
            {
                return HeaderDTO.Latitude;
            }
            set
            {
                HeaderDTO.Latitude = value;
            }
        }

        public TimeZoneInfo UTCZone
        {
            get
            {
                return HeaderDTO.UTCZone;
            }
            set
            {
                HeaderDTO.UTCZone = value;
            }
        }

        public bool IsSummerTimeUsed
        {
            get
            {
                return HeaderDTO.IsSummerTimeUsed;
            }
            set
            {
                HeaderDTO.IsSummerTimeUsed = value;
            }
        }

        public TemperatureUnits TemperatureUnit
        {
            get
            {
                return HeaderDTO.TemperatureUnit;
            }
            set
            {
                HeaderDTO.TemperatureUnit = value;
            }
        }

        public LengthUnits LengthUnit
        {
            get
            {
                return HeaderDTO.LengthUnit;
            }
            set
            {
                HeaderDTO.LengthUnit = value;
            }
        }

        public System.TimeSpan DayEndTime
        {
            get
            {
                return HeaderDTO.DayEndTime;
            }
            set
            {
                HeaderDTO.DayEndTime = value;
            }
        }

        public System.TimeSpan DayStartTime
        {
            get
            {
                return HeaderDTO.DayStartTime;
            }
            set
            {
                HeaderDTO.DayStartTime = value;
            }
        }

        public string HomerServerAddress
        {
            get
            {
                return HeaderDTO.HomerServerAddress;
            }
            set
            {
                HeaderDTO.HomerServerAddress = value;
            }
        }

        public byte[] SystemId
        {
            get
            {
                return HeaderDTO.SystemId;
            }
            set
            {
                HeaderDTO.SystemId = value;
            }
        }

        public string InstallerFirstName
        {
            get
            {
                return HeaderDTO.InstallerFirstName;
            }
            set
            {
                HeaderDTO.InstallerFirstName = value;
            }
        }

        public string InstallerLastName
        {
            get
            {
                return HeaderDTO.InstallerLastName;
            }
            set
            {
                HeaderDTO.InstallerLastName = value;
            }
        }

        public string InstallerCompany
        {
            get
            {
                return HeaderDTO.InstallerCompany;
            }
            set
            {
                HeaderDTO.InstallerCompany = value;
            }
        }

        public VelviBex.IL.HomerUserDTO InstallerPhone
        {
            get
            {
                return HeaderDTO.InstallerPhone;
            }
            set
            {
                HeaderDTO.InstallerPhone = value;
            }
        }

        public string InstallerEmail
        {
            get
            {
                return HeaderDTO.InstallerEmail;
            }
            set
            {
                HeaderDTO.InstallerEmail = value;
            }
        }

        public System.Nullable<System.DateTime> UpdateDate {
            get {
                return HeaderDTO.UpdateDate;
            }
            set {
                HeaderDTO.UpdateDate = value;
            }
        }

        #endregion properties of header

        /// <summary>
        /// Stores the result of headerDTO.CloneAsHomerRomHeaderDTO() rather than the argument
        /// itself, so later property writes go to that returned object. A null headerDTO throws
        /// NullReferenceException here.
        /// </summary>
        public void AssignHomerRomHeaderDTO (HomerRomHeaderDTO headerDTO) {
            HeaderDTO = headerDTO.CloneAsHomerRomHeaderDTO();
        }


        #region protected/private

        /// <summary>
        /// Backing store for every header property. It is replaced by AssignHomerRomHeaderDTO and
        /// by the object initializer in CloneAsHomeDrawingRomHeader.
        /// </summary>
        private HomerRomHeaderDTO HeaderDTO { get; set; }
        /// <summary>
        /// Set once in the constructor and read only when cloning.
        /// </summary>
        private CorrelationsManager Correlations { get; set; }
        
        /// <summary>
        /// Runs GetValidationError for each key of ValidatedProperties and stops at the first
        /// message. Keys without a switch case, such as "Phone", yield null. The phone properties
        /// are not keys, so their errors appear only through the indexer.
        /// </summary>
        public bool IsValid
        {
            get
            {
                foreach (string property in ValidatedProperties.Keys)
                    if (this.GetValidationError(property) != null) return false;
                return true;
            }
        }

        /// <summary>
        /// Maps a property name to its check. Names without a case fall to default and return null,
        /// so an unknown or misspelled name counts as valid. The switch compares strings exactly
        /// and case-sensitively, so "firstName" would not match.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            string error = null;

            switch (propertyName)
            {
                case "FirstName":
                    error = this.ValidateFirstName();
                    break;
                case "LastName":
                    error = this.ValidateLastName();
                    break;
                case "Email":
                    error = this.ValidateEmail();
                    break;
                case "Street":
                    error = this.ValidateStreet();
                    break;
                case "PostCode":
                    error = this.ValidatePostCode();
                    break;
                case "City":
                    error = this.ValidateCity();
                    break;
                case "Country":
                    error = this.ValidateCountry();
                    break;
                case "Longitude":
                    error = this.ValidateLongitude();
                    break;
                case "Latitude":
                    error = this.ValidateLatitude();
                    break;
                case "DayEndTime":
                    error = this.ValidateDayEndTime();
                    break;
                case "DayStartTime":
                    error = this.ValidateDayStartTime();
                    break;
                case "HomerServerAddress":
                    error = this.ValidateHomerServerAddress();
                    break;
                case "SecurityPhone":
                    error = this.ValidateUserPhone(SecurityPhone);
                    break;
                case "User1Phone":
                    error = this.ValidateUserPhone(User1Phone);
                    break;
                case "User2Phone":
                    error = this.ValidateUserPhone(User2Phone);
                    break;

                default:
                    break;
            }
            return error;
        }

        /// <summary>
        /// ValidateString runs first, so FirstName is known to be non-blank and 2 to 20 characters
        /// long before FirstName[0] is read. Example: "anna" passes the length check and then fails
        /// the upper-case test. " Anna" also fails, because its first character is a space.
        /// </summary>
        private string ValidateFirstName()
        {
            string error = this.ValidateString("FirstName", FirstName, "First Name");
            if (error != null) return error;
            if (!Char.IsUpper(FirstName[0])) return HomeDrawingRomHeader_Res.FirstNameHasToStartWithUpperCaseLetter;
            return null;
        }

        /// <summary>
        /// Follows the same sequence as ValidateFirstName, using the LastName limits of 2 to 20
        /// characters.
        /// </summary>
        private string ValidateLastName()
        {
            string error = this.ValidateString("LastName", LastName, "Last Name");
            if (error != null) return error;
            if (!Char.IsUpper(LastName[0])) return HomeDrawingRomHeader_Res.FirstNameHasToStartWithUpperCaseLetter;
            return null;
        }

        /// <summary>
        /// Email is optional, so blank input is valid. Otherwise it must be at most 40 characters
        /// and then match IsValidEmailAddress. Length is checked first, so an over-long address
        /// reports its length rather than its format.
        /// </summary>
        private string ValidateEmail()
        {
            if (IsStringMissing(Email)) return null;

            if (Email.Length > ValidatedProperties["Email"].Value)
            {
                return string.Format(HomeDrawingRomHeader_Res.ParamIsLongerThanAllowedMaximumOfParamCharacters, "Email", ValidatedProperties["Email"].Value);
            }

            if (!IsValidEmailAddress(Email))
            {
                return HomeDrawingRomHeader_Res.EmailAddressIsNotValid;
            }
            return null;
        }

        /// <summary>
        /// Required, 2 to 20 characters, then an upper-case first character, in the same order as
        /// ValidateFirstName.
        /// </summary>
        private string ValidateStreet()
        {
            string error = this.ValidateString("Street", Street, "Street");
            if (error != null) return error;
            if (!Char.IsUpper(Street[0])) return HomeDrawingRomHeader_Res.StreetHasToStartWithUpperCaseLetter;
            return null;
        }

        /// <summary>
        /// Post code is required, but its table minimum is 0. Only a missing value or more than 8
        /// characters fails.
        /// </summary>
        private string ValidatePostCode()
        {
            return ValidateString("PostCode", PostCode, "Post Code");
        }

        private string ValidateCity()
        {
            string error = this.ValidateString("City", City, "City");
            if (error != null) return error;
            if (!Char.IsUpper(City[0])) return HomeDrawingRomHeader_Res.CityHasToStartWithUpperCaseLetter;
            return null;
        }

        /// <summary>
        /// Zero is treated as no country chosen. Any other value, including a negative one, passes.
        /// </summary>
        private string ValidateCountry()
        {
            if (Country == 0) return HomeDrawingRomHeader_Res.CountryMustBeSelected;
            return null;
        }

        private string ValidateHomerServerAddress()
        {
            if (IsStringMissing(HomerServerAddress)) return null;

            if (HomerServerAddress.Length > ValidatedProperties["HomerServerAddress"].Value)
            {
                return string.Format(HomeDrawingRomHeader_Res.ParamIsLongerThanAllowedMaximumOfParamCharacters
                    , HomeDrawingRomHeader_Res.HomerServerAddress
                    , ValidatedProperties["HomerServerAddress"].Value);
            }

            if (!IsValidServerAddress(HomerServerAddress))
            {
                return HomeDrawingRomHeader_Res.ServerAddressIsNotValid;
            }
            return null;
        }

        /// <summary>
        /// An out-of-range value produces a formatted message naming the crossed bound. The bound
        /// itself is allowed.
        /// </summary>
        private string ValidateLongitude()
        {
            if (Longitude > LON_BOUND)
            {
                return string.Format(HomeDrawingRomHeader_Res.LongitudeCannotExceedParam, LON_BOUND);
            }
            else if (Longitude < -LON_BOUND)
            {
                return string.Format(HomeDrawingRomHeader_Res.LongitudeCannotBeLessThanParam, -LON_BOUND);
            }
            return null;
        }

        private string ValidateLatitude()
        {
            if (Latitude > LAT_BOUND)
            {
                return string.Format(HomeDrawingRomHeader_Res.LatitudeCannotExceedParam, LAT_BOUND);
            }
            else if (Latitude < -LAT_BOUND)
            {
                return string.Format(HomeDrawingRomHeader_Res.LatitudeCannotBeLessThanParam, -LAT_BOUND);
            }
            return null;
        }

        private string ValidateDayEndTime()
        {
            return null;
        }

        private string ValidateDayStartTime()
        {
            return null;
        }

        /// <summary>
        /// A null user throws NullReferenceException on user.Number, and a blank number is valid.
        /// Otherwise the text must parse with decimal.TryParse under the current culture. Its raw
        /// length, counting any sign or separators, must then lie within the shared "Phone" limits
        /// of 9 to 12. Example: "123456" parses but gets the minimum message at 6 characters, while
        /// "12a" fails the parse first.
        /// </summary>
        private string ValidateUserPhone(HomerUserDTO user)
        {
            string s = user.Number;

            if (IsStringMissing(s)) return null;

            decimal val;
            if (!decimal.TryParse(s, out val))
            {
                return HomeDrawingRomHeader_Res.NumberContainsIllegalCharacters;
            }

            if (s.Length > ValidatedProperties["Phone"].Value)
            {
                return string.Format(HomeDrawingRomHeader_Res.ParamIsLongerThanAllowedMaximumOfParamCharacters, user.Name + " " + HomeDrawingRomHeader_Res.Number, ValidatedProperties["Phone"].Value);
            }

            if (s.Length < ValidatedProperties["Phone"].Key)
            {
                return string.Format(HomeDrawingRomHeader_Res.ParamIsSmallerThanAllowedMinimumOfParamCharacters, user.Name + " " + HomeDrawingRomHeader_Res.Number, ValidatedProperties["Phone"].Key);
            }
            return null;
        }

        /// <summary>
        /// Shared check for required text: blank first, then maximum, then minimum, returning only
        /// the first failure. propertyName must be a ValidatedProperties key, or the lookup throws
        /// KeyNotFoundException. The pair's Key is the minimum length and its Value the maximum.
        /// Example for FirstName (2, 20): "A" gets the minimum message, and a 21-character name
        /// gets the maximum one.
        /// </summary>
        private string ValidateString(string propertyName, string propertyValue, string errorMessagePrefix)
        {
            if (IsStringMissing(propertyValue))
            {
                return string.Format(HomeDrawingRomHeader_Res.ParamCannotBeEmpty, errorMessagePrefix);
            }
            if (propertyValue.Length > ValidatedProperties[propertyName].Value)
            {
                return string.Format(HomeDrawingRomHeader_Res.ParamIsLongerThanAllowedMaximumOfParamCharacters, errorMessagePrefix, ValidatedProperties[propertyName].Value);
            }
            if (propertyValue.Length < ValidatedProperties[propertyName].Key)
            {
                return string.Format(HomeDrawingRomHeader_Res.ParamIsSmallerThanAllowedMinimumOfParamCharacters, errorMessagePrefix, ValidatedProperties[propertyName].Key);
            }
            return null;
        }

        /// <summary>
        /// True for null, empty or whitespace-only text, so "   " counts as missing.
        /// </summary>
        private static bool IsStringMissing(string value)
        {
            return String.IsNullOrEmpty(value) || value.Trim() == String.Empty;
        }

        /// <summary>
        /// Case-insensitive pattern. It needs a quoted string or a local part with no leading,
        /// trailing or doubled dot, then '@', then a domain containing at least one dot and ending
        /// in letters.
        /// </summary>
        private static bool IsValidEmailAddress(string email)
        {
            if (IsStringMissing(email)) return false;

            return Regex.IsMatch(email, @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Only the parse outcome matters: any string the Uri constructor accepts is valid, and the
        /// parsed value is discarded. Only UriFormatException is caught.
        /// </summary>
        private static bool IsValidServerAddress(string server)
        {
            if (IsStringMissing(server)) return false;

            Uri u;

            try
            {
                u = new Uri(server);
            }
            catch (UriFormatException)
            {
                return false;
            }

            return true;
        }

        #endregion protected/private

        #region ICloneable Members

        /// <summary>
        /// ICloneable entry point. Returns CloneAsHomeDrawingRomHeader's result typed as object.
        /// </summary>
        public object Clone()
        {
            return this.CloneAsHomeDrawingRomHeader();
        }

        /// <summary>
        /// The constructor first builds and clears a fresh DTO. The object initializer then
        /// replaces it with the DTO returned by this header's CloneAsHomerRomHeaderDTO. The
        /// CorrelationsManager reference is shared with the copy.
        /// </summary>
        public HomeDrawingRomHeader CloneAsHomeDrawingRomHeader()
        {
            HomeDrawingRomHeader cloned = new HomeDrawingRomHeader(Correlations)
            {
                HeaderDTO = this.HeaderDTO.CloneAsHomerRomHeaderDTO()
            };

            return cloned;
        }

        /// <summary>
        /// Hands out the header's data as a HomerRomHeaderDTO from the DTO's own clone method, so
        /// HeaderDTO itself stays private.
        /// </summary>
        public HomerRomHeaderDTO CloneAsHomerRomHeaderDTO()
        {
            return HeaderDTO.CloneAsHomerRomHeaderDTO();
        }

        #endregion

        /// <summary>
        /// Length limits per validated name, held as (minimum, maximum) in Key and Value. The keys
        /// also decide what IsValid checks. "Phone" is shared by all phone numbers. The coordinate,
        /// time and country checks do not read their pairs.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<int, int>> ValidatedProperties = new Dictionary<string, KeyValuePair<int, int>>()
        {
            { "FirstName", new KeyValuePair<int, int>(2, 20)},
            { "LastName", new KeyValuePair<int, int>(2, 20)},
            { "Email", new KeyValuePair<int, int>(0, 40)},
            { "Street", new KeyValuePair<int, int>(2, 20)},
            { "PostCode", new KeyValuePair<int, int>(0, 8)},
            { "City", new KeyValuePair<int, int>(2, 20)},
            { "Country", new KeyValuePair<int, int>(0, 0)},
            { "Longitude", new KeyValuePair<int, int>(2, 0)},
            { "Latitude", new KeyValuePair<int, int>(2, 0)},
            { "DayEndTime", new KeyValuePair<int, int>(2, 0)},
            { "DayStartTime", new KeyValuePair<int, int>(2, 0)},
            { "Phone", new KeyValuePair<int, int>(9, 12)},
            { "HomerServerAddress", new KeyValuePair<int, int>(0, 40)}
        };
    }
}
