/*
 * Holds the clock and battery fields of a device RAM header, validates them for data binding, and
 * converts them to and from a flat cell or byte layout. Each property setter stores a new value
 * and raises PropertyChanged only when the value differs, and Clear, the constructor and Clone all
 * go through these setters. Validation is pull-based: the IDataErrorInfo indexer, Error and
 * IsValid each call GetValidationError, which dispatches to a range check per property, so
 * out-of-range values can still be stored. FillRam writes the fields as MemoryVectorCellDescriptor
 * cells and ReadFromRam reads them back from raw bytes, both using the same twelve-position layout
 * with a four-position gap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using WELLERO.Model;
using VelviBex.Model;

namespace VelviBex.Model
{
    public class HomeDrawingRamHeader : IDataErrorInfo, ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the properties below; each setter compares against its field so that
        /// unchanged values raise no event.
        /// </summary>
        private int fSecond;
        private int fMinute;
        private int fHour;
        private int fDay;
        private int fMonth;
        private int fYear;
        private int fBatteryStatus;
        private int fBatteryLevel;

        public HomeDrawingRamHeader()
        {
            // Fields start at 0, so here only Day, Month, Year and BatteryLevel actually change,
            // and no handler can be attached yet.
            this.Clear();
        }

        /// <summary>
        /// Resets to 2000-01-01 00:00:00 with BatteryStatus 0 and BatteryLevel 100, all inside the
        /// validation ranges, so a cleared object is valid.
        /// </summary>
        public void Clear()
        {
            this.Second = 0;
            this.Minute = 0;
            this.Hour = 0;
            this.Day = 1;
            this.Month = 1;
            this.Year = 2000;
            this.BatteryStatus = 0;
            this.BatteryLevel = 100;
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Returns null for a valid property and also for any name that GetValidationError does not
        /// handle.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }

        public string Error
        {
            get
            {
                // Valid objects report null; otherwise each failing message is appended with "; ",
                // in the order of ValidatedProperties, so Hour 25 and Month 0 give the hour
                // message first, then the month message.
                if (IsValid)
                    return null;

                string errorPropsList = "";

                foreach (string property in ValidatedProperties)
                {
                    // GetValidationError runs twice per failing property; the checks only read
                    // fields, so both calls return the same text.
                    if (GetValidationError(property) != null)
                    {
                        errorPropsList += GetValidationError(property) + "; ";
                    }
                }

                return errorPropsList;
            }
        }

        #endregion // IDataErrorInfo Members

        public int Second
        {
            get { return fSecond; }
            set
            {
                // Equal values return early so bindings get no redundant notifications; no range
                // check is made here, and the other setters follow the same pattern.
                if (fSecond == value)
                    return;

                fSecond = value;

                OnPropertyChanged("Second");
            }
        }

        public int Minute
        {
            get { return fMinute; }
            set
            {
                if (fMinute == value)
                    return;

                fMinute = value;

                OnPropertyChanged("Minute");
            }
        }

        public int Hour
        {
            get { return fHour; }
            set
            {
                if (fHour == value)
                    return;

                fHour = value;

                OnPropertyChanged("Hour");
            }
        }

        public int Day
        {
            get { return fDay; }
            set
            {
                if (fDay == value)
                    return;

                fDay = value;

                OnPropertyChanged("Day");
            }
        }

        public int Month
        {
            get { return fMonth; }
            set
            {
                if (fMonth == value)
                    return;

                fMonth = value;

                OnPropertyChanged("Month");
            }
        }

        public int Year
        {
            get { return fYear; }
            set
            {
                if (fYear == value)
                    return;

                fYear = value;

                OnPropertyChanged("Year");
            }
        }

        public int BatteryStatus
        {
            get { return fBatteryStatus; }
            set
            {
                if (fBatteryStatus == value)
                    return;

                fBatteryStatus = value;

                OnPropertyChanged("BatteryStatus");
            }
        }

        public int BatteryLevel
        {
            get { return fBatteryLevel; }
            set
            {
                if (fBatteryLevel == value)
                    return;

                fBatteryLevel = value;

                OnPropertyChanged("BatteryLevel");
            }
        }

        /// <summary>
        /// Start of the header within the region; at zero the battery cells come first.
        /// </summary>
        private const int RESERVED_OFFSET = 0x00;

        /// <summary>
        /// Writes cells at offset+0 BatteryStatus, +1 BatteryLevel, leaves +2..+5 untouched, then
        /// year, month, day, hour, minute, second at +6..+11. The array needs room up to offset+11,
        /// or an IndexOutOfRangeException is thrown after the earlier cells are written.
        /// </summary>
        public int FillRam(MemoryVectorCellDescriptor[] memory, int offset)
        {
            offset += RESERVED_OFFSET;

            // Casts to byte are unchecked by default and keep only the low eight bits; values
            // inside the validated ranges fit unchanged.
            byte battStat = (byte)this.BatteryStatus;
            byte battLevel = (byte)this.BatteryLevel;
            memory[offset++] = new MemoryVectorCellDescriptor() { Description = "BatteryStatus", FirstCell = false, MaskValue = (byte)1, Value = battStat };
            memory[offset++] = new MemoryVectorCellDescriptor() { Description = "BatteryLevel", FirstCell = false, MaskValue = (byte)1, Value = battLevel };

            // Skips four cells so the date starts six positions after the header start;
            // ReadFromRam skips the same gap.
            offset += 4;

            byte second = (byte)this.Second;
            byte minute = (byte)this.Minute;
            byte hour = (byte)this.Hour;
            byte day = (byte)this.Day;
            byte month = (byte)this.Month;
            // Year is stored as its distance from 2000 in one byte: 2025 gives 25. Only the low
            // eight bits survive, so 2256 writes 0 and reads back as 2000.
            int iYear = this.Year - 2000;
            byte year = (byte)(iYear & 0xFF);

            memory[offset++] = new MemoryVectorCellDescriptor() { Description = "yearByte", FirstCell = false, MaskValue = (byte)1, Value = year };
            memory[offset++] = new MemoryVectorCellDescriptor() { Description = "Month", FirstCell = false, MaskValue = (byte)1, Value = month };
            memory[offset++] = new MemoryVectorCellDescriptor() { Description = "Day", FirstCell = false, MaskValue = (byte)1, Value = day };
            memory[offset++] = new MemoryVectorCellDescriptor() { Description = "Hour", FirstCell = false, MaskValue = (byte)1, Value = hour };
            memory[offset++] = new MemoryVectorCellDescriptor() { Description = "Minute", FirstCell = false, MaskValue = (byte)1, Value = minute };
            memory[offset++] = new MemoryVectorCellDescriptor() { Description = "Second", FirstCell = false, MaskValue = (byte)1, Value = second };

            // Returns the constant 0x400 whatever offset was passed in, not the position after the
            // last written cell.
            return 0x400;
        }

        /// <summary>
        /// Reads the same layout as FillRam, but always from index 0 of ramVector, which must hold
        /// at least twelve bytes. Each value goes through its setter, so changed fields raise
        /// PropertyChanged in reading order.
        /// </summary>
        public void ReadFromRam(byte[] ramVector)
        {
            /* offset calc */
            int offset = 0;
            offset += RESERVED_OFFSET;

            this.BatteryStatus = ramVector[offset++];
            this.BatteryLevel = ramVector[offset++];

            offset += 0x04;

            // Byte 25 becomes Year 2025; any byte gives 2000..2255.
            this.Year = (int)ramVector[offset++] + 2000;
            this.Month = (int)ramVector[offset++];
            this.Day = (int)ramVector[offset++];
            this.Hour = (int)ramVector[offset++];
            this.Minute = (int)ramVector[offset++];
            this.Second = (int)ramVector[offset++];
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate to a local means a handler removed on another thread between the
        /// null check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        #endregion // INotifyPropertyChanged Members

        #region Debugging aids

        /// <summary>
        /// Throws if this object does not have
        /// a public property with the specified name. This method
        /// does not exist in a Release build.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = HomeDrawingRamHeader_Res.InvalidPropertyName_Message + propertyName;

                throw new Exception(msg);
            }
        }

        #endregion // Debugging aids

        #region Validation

        /// <summary>
        /// Returns true if this object has no validation errors.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Stops at the first property whose check returns a message.
                foreach (string property in ValidatedProperties)
                    if (GetValidationError(property) != null)
                        return false;

                return true;
            }
        }

        /// <summary>
        /// Sets the order of messages in Error; a name needs a matching case in GetValidationError,
        /// or it always counts as valid.
        /// </summary>
        static readonly List<string> ValidatedProperties = new List<string>
        {
            "Second",
            "Minute",
            "Hour",
            "Day",
            "Month",
            "Year",
            "BatteryStatus",
            "BatteryLevel"
        };

        string GetValidationError(string propertyName)
        {
            string error = null;

            // Unknown names match no case and leave error null.
            switch (propertyName)
            {
                case "Second":
                    error = ValidateSecond();
                    break;
                case "Minute":
                    error = ValidateMinute();
                    break;
                case "Hour":
                    error = ValidateHour();
                    break;
                case "Day":
                    error = ValidateDay();
                    break;
                case "Month":
                    error = ValidateMonth();
                    break;
                case "Year":
                    error = ValidateYear();
                    break;
                case "BatteryStatus":
                    error = ValidateBatteryStatus();
                    break;
                case "BatteryLevel":
                    error = ValidateBatteryLevel();
                    break;
            }

            return error;
        }

        #region Field Validation

        string ValidateSecond()
        {
            if (this.Second < 0 || this.Second > 59)
                return HomeDrawingRamHeader_Res.SecondIsNotInValidRange + " <0;59>";

            return null;
        }

        string ValidateMinute()
        {
            if (this.Minute < 0 || this.Minute > 59)
                return HomeDrawingRamHeader_Res.MinuteIsNotInValidRange + " <0;59>";

            return null;
        }

        string ValidateHour()
        {
            if (this.Hour < 0 || this.Hour > 23)
                return HomeDrawingRamHeader_Res.HourIsNotInValidRange + " <0;23>";

            return null;
        }

        string ValidateDay()
        {
            // Day is only checked against 1..31, not against Month or Year, so Day 31 with Month 2
            // passes.
            if (this.Day < 1 || this.Day > 31)
                return HomeDrawingRamHeader_Res.DayIsNotInValidRange + " <1;31>";

            return null;
        }

        string ValidateMonth()
        {
            if (this.Month < 1 || this.Month > 12)
                return HomeDrawingRamHeader_Res.MonthIsNotInValidRange + " <1;12>";

            return null;
        }

        string ValidateYear()
        {
            if (this.Year < 2000 || this.Year > 3000)
                return HomeDrawingRamHeader_Res.YearIsNotInValidRange + " <2000;3000>";

            return null;
        }

        string ValidateBatteryStatus()
        {
            if (this.BatteryStatus < 0 || this.BatteryStatus > 3)
                return HomeDrawingRamHeader_Res.BatteryStatusIsNotInValidRange + " <0;3>";

            return null;
        }

        string ValidateBatteryLevel()
        {
            if (this.BatteryLevel < 0 || this.BatteryLevel > 100)
                return HomeDrawingRamHeader_Res.BatteryLevelIsNotInValidRange + " <0;100>";

            return null;
        }

        #endregion // Field Validation

        #endregion // Validation

        #region ICloneable

        /// <summary>
        /// Returns the typed copy as object for ICloneable.
        /// </summary>
        public object Clone()
        {
            return this.CloneAsHomeDrawingRamHeader();
        }

        /// <summary>
        /// The object initializer runs after the constructor's Clear, so every field ends up
        /// copied. Event subscribers of the source are not carried over, and the new instance has
        /// none while its setters run.
        /// </summary>
        public HomeDrawingRamHeader CloneAsHomeDrawingRamHeader()
        {
            return new HomeDrawingRamHeader()
            {
                Second = this.Second,
                Minute = this.Minute,
                Hour = this.Hour,
                Day = this.Day,
                Month = this.Month,
                Year = this.Year,
                BatteryStatus = this.BatteryStatus,
                BatteryLevel = this.BatteryLevel
            };
        }

        #endregion // ICloneable
    } 
}
