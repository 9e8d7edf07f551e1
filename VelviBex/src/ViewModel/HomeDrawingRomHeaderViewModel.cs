/*
 * Edits the ROM header of a home drawing through a form. The constructor takes the header object
 * returned by CloneAsHomeDrawingRomHeader from the parent's drawing, and every bound property
 * reads and writes that object instead of the drawing's own header. Validation is forwarded to the
 * same object through IDataErrorInfo. Each validation query asks WPF to re-evaluate AcceptCommand,
 * which is enabled only while that object reports IsValid. Save puts the edited object into the
 * drawing, so edits reach the drawing only then. Coordinates are shown as degrees, minutes and
 * seconds derived from one float per axis, and the unit option lists write the picked unit back as
 * the user selects it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using VelviBex.Command;
using VelviBex.CommonData;
using VelviBex.Model;
using VelviBex.Resources;

namespace VelviBex.ViewModel
{
	public class HomeDrawingRomHeaderViewModel : ViewModelBase, IDataErrorInfo
	{
		/// <summary>
		/// WPF calls this for each bound property while it validates. Calling
		/// InvalidateRequerySuggested after each lookup makes WPF query AcceptCommand's CanExecute
		/// again, so the accept button follows the current errors.
		/// </summary>
		public string this[string propertyName]
		{
			get
			{
				// Error text comes from the edited header object, not from this view model.
				string result = ((IDataErrorInfo)HomeDrawingRomHeaderClone)[propertyName];
				CommandManager.InvalidateRequerySuggested();
				return result;
			}
		}

		public string Error
		{
			get { return ((IDataErrorInfo)HomeDrawingRomHeaderClone).Error; }
		}

		public HomeDrawingRomHeaderViewModel(HomeDrawingViewModel homeDrawingViewModel)
		{
			// Throws before anything is read from the parent, since the header is taken from it on
			// the next lines.
			if (homeDrawingViewModel == null)
				throw new ArgumentNullException("homeDrawingViewModel");

			HomeDrawingViewModel = homeDrawingViewModel;
			// Every property below edits this object. The drawing's own header is left alone until
			// Save assigns this object in its place.
			HomeDrawingRomHeaderClone = HomeDrawingViewModel.HomeDrawing.HomeDrawingRomHeader.CloneAsHomeDrawingRomHeader();
		}

		private HomeDrawingViewModel HomeDrawingViewModel { get; set; }
		private HomeDrawingRomHeader HomeDrawingRomHeaderClone { get; set; }

		public string FirstName
		{
			get { return HomeDrawingRomHeaderClone.FirstName; }
			set
			{
				// The equality check skips PropertyChanged when the value is unchanged. The other
				// text, phone and flag setters follow the same pattern.
				if (value == HomeDrawingRomHeaderClone.FirstName)
					return;

				HomeDrawingRomHeaderClone.FirstName = value;
				OnPropertyChanged("FirstName");
			}
		}

		public string LastName
		{
			get { return HomeDrawingRomHeaderClone.LastName; }
			set
			{
				if (value == HomeDrawingRomHeaderClone.LastName)
					return;

				HomeDrawingRomHeaderClone.LastName = value;
				OnPropertyChanged("LastName");
			}
		}

		public string Email
		{
			get { return HomeDrawingRomHeaderClone.Email; }
			set
			{
				if (value == HomeDrawingRomHeaderClone.Email)
					return;

				HomeDrawingRomHeaderClone.Email = value;
				OnPropertyChanged("Email");
			}
		}

		public string[] Countries
		{
			get
			{
				// Builds a new array of 247 resource strings on each read. The position of each
				// entry is the index stored in the header's Country, so reordering the entries
				// changes what stored indexes mean.
				return new string[]{Countries_Res.Country0,
					Countries_Res.Country1,
					Countries_Res.Country2,
					Countries_Res.Country3,
					Countries_Res.Country4,
					Countries_Res.Country5,
					Countries_Res.Country6,
					Countries_Res.Country7,
					Countries_Res.Country8,
					Countries_Res.Country9,
					Countries_Res.Country10,
					Countries_Res.Country11,
					Countries_Res.Country12,
					Countries_Res.Country13,
					Countries_Res.Country14,
					Countries_Res.Country15,
					Countries_Res.Country16,
					Countries_Res.Country17,
					Countries_Res.Country18,
					Countries_Res.Country19,
					Countries_Res.Country20,
					Countries_Res.Country21,
					Countries_Res.Country22,
					Countries_Res.Country23,
					Countries_Res.Country24,
					Countries_Res.Country25,
					Countries_Res.Country26,
					Countries_Res.Country27,
					Countries_Res.Country28,
					Countries_Res.Country29,
					Countries_Res.Country30,
					Countries_Res.Country31,
					Countries_Res.Country32,
					Countries_Res.Country33,
					Countries_Res.Country34,
					Countries_Res.Country35,
					Countries_Res.Country36,
					Countries_Res.Country37,
					Countries_Res.Country38,
					Countries_Res.Country39,
					Countries_Res.Country40,
					Countries_Res.Country41,
					Countries_Res.Country42,
					Countries_Res.Country43,
					Countries_Res.Country44,
					Countries_Res.Country45,
					Countries_Res.Country46,
					Countries_Res.Country47,
					Countries_Res.Country48,
					Countries_Res.Country49,
					Countries_Res.Country50,
					Countries_Res.Country51,
					Countries_Res.Country52,
					Countries_Res.Country53,
					Countries_Res.Country54,
					Countries_Res.Country55,
					Countries_Res.Country56,
					Countries_Res.Country57,
					Countries_Res.Country58,
					Countries_Res.Country59,
					Countries_Res.Country60,
					Countries_Res.Country61,
					Countries_Res.Country62,
					Countries_Res.Country63,
					Countries_Res.Country64,
					Countries_Res.Country65,
					Countries_Res.Country66,
					Countries_Res.Country67,
					Countries_Res.Country68,
					Countries_Res.Country69,
					Countries_Res.Country70,
					Countries_Res.Country71,
					Countries_Res.Country72,
					Countries_Res.Country73,
					Countries_Res.Country74,
					Countries_Res.Country75,
					Countries_Res.Country76,
					Countries_Res.Country77,
					Countries_Res.Country78,
					Countries_Res.Country79,
					Countries_Res.Country80,
					Countries_Res.Country81,
					Countries_Res.Country82,
					Countries_Res.Country83,
					Countries_Res.Country84,
					Countries_Res.Country85,
					Countries_Res.Country86,
					Countries_Res.Country87,
					Countries_Res.Country88,
					Countries_Res.Country89,
					Countries_Res.Country90,
					Countries_Res.Country91,
					Countries_Res.Country92,
					Countries_Res.Country93,
					Countries_Res.Country94,
					Countries_Res.Country95,
					Countries_Res.Country96,
					Countries_Res.Country97,
					Countries_Res.Country98,
					Countries_Res.Country99,
					Countries_Res.Country100,
					Countries_Res.Country101,
					Countries_Res.Country102,
					Countries_Res.Country103,
					Countries_Res.Country104,
					Countries_Res.Country105,
					Countries_Res.Country106,
					Countries_Res.Country107,
					Countries_Res.Country108,
					Countries_Res.Country109,
					Countries_Res.Country110,
					Countries_Res.Country111,
					Countries_Res.Country112,
					Countries_Res.Country113,
					Countries_Res.Country114,
					Countries_Res.Country115,
					Countries_Res.Country116,
					Countries_Res.Country117,
					Countries_Res.Country118,
					Countries_Res.Country119,
					Countries_Res.Country120,
					Countries_Res.Country121,
					Countries_Res.Country122,
					Countries_Res.Country123,
					Countries_Res.Country124,
					Countries_Res.Country125,
					Countries_Res.Country126,
					Countries_Res.Country127,
					Countries_Res.Country128,
					Countries_Res.Country129,
					Countries_Res.Country130,
					Countries_Res.Country131,
					Countries_Res.Country132,
					Countries_Res.Country133,
					Countries_Res.Country134,
					Countries_Res.Country135,
					Countries_Res.Country136,
					Countries_Res.Country137,
					Countries_Res.Country138,
					Countries_Res.Country139,
					Countries_Res.Country140,
					Countries_Res.Country141,
					Countries_Res.Country142,
					Countries_Res.Country143,
					Countries_Res.Country144,
					Countries_Res.Country145,
					Countries_Res.Country146,
					Countries_Res.Country147,
					Countries_Res.Country148,
					Countries_Res.Country149,
					Countries_Res.Country150,
					Countries_Res.Country151,
					Countries_Res.Country152,
					Countries_Res.Country153,
					Countries_Res.Country154,
					Countries_Res.Country155,
					Countries_Res.Country156,
					Countries_Res.Country157,
					Countries_Res.Country158,
					Countries_Res.Country159,
					Countries_Res.Country160,
					Countries_Res.Country161,
					Countries_Res.Country162,
					Countries_Res.Country163,
					Countries_Res.Country164,
					Countries_Res.Country165,
					Countries_Res.Country166,
					Countries_Res.Country167,
					Countries_Res.Country168,
					Countries_Res.Country169,
					Countries_Res.Country170,
					Countries_Res.Country171,
					Countries_Res.Country172,
					Countries_Res.Country173,
					Countries_Res.Country174,
					Countries_Res.Country175,
					Countries_Res.Country176,
					Countries_Res.Country177,
					Countries_Res.Country178,
					Countries_Res.Country179,
					Countries_Res.Country180,
					Countries_Res.Country181,
					Countries_Res.Country182,
					Countries_Res.Country183,
					Countries_Res.Country184,
					Countries_Res.Country185,
					Countries_Res.Country186,
					Countries_Res.Country187,
					Countries_Res.Country188,
					Countries_Res.Country189,
					Countries_Res.Country190,
					Countries_Res.Country191,
					Countries_Res.Country192,
					Countries_Res.Country193,
					Countries_Res.Country194,
					Countries_Res.Country195,
					Countries_Res.Country196,
					Countries_Res.Country197,
					Countries_Res.Country198,
					Countries_Res.Country199,
					Countries_Res.Country200,
					Countries_Res.Country201,
					Countries_Res.Country202,
					Countries_Res.Country203,
					Countries_Res.Country204,
					Countries_Res.Country205,
					Countries_Res.Country206,
					Countries_Res.Country207,
					Countries_Res.Country208,
					Countries_Res.Country209,
					Countries_Res.Country210,
					Countries_Res.Country211,
					Countries_Res.Country212,
					Countries_Res.Country213,
					Countries_Res.Country214,
					Countries_Res.Country215,
					Countries_Res.Country216,
					Countries_Res.Country217,
					Countries_Res.Country218,
					Countries_Res.Country219,
					Countries_Res.Country220,
					Countries_Res.Country221,
					Countries_Res.Country222,
					Countries_Res.Country223,
					Countries_Res.Country224,
					Countries_Res.Country225,
					Countries_Res.Country226,
					Countries_Res.Country227,
					Countries_Res.Country228,
					Countries_Res.Country229,
					Countries_Res.Country230,
					Countries_Res.Country231,
					Countries_Res.Country232,
					Countries_Res.Country233,
					Countries_Res.Country234,
					Countries_Res.Country235,
					Countries_Res.Country236,
					Countries_Res.Country237,
					Countries_Res.Country238,
					Countries_Res.Country239,
					Countries_Res.Country240,
					Countries_Res.Country241,
					Countries_Res.Country242,
					Countries_Res.Country243,
					Countries_Res.Country244,
					Countries_Res.Country245,
					Countries_Res.Country246};
			}
		}

		public string Country
		{
			get
			{
				// The header keeps an index into Countries rather than a name. Any index outside 0
				// to 246, such as -1, is shown as the first entry.
				var countryIndex = HomeDrawingRomHeaderClone.Country;
				if (countryIndex < 0 || countryIndex >= Countries.Length)
					return Countries[0];

				return Countries[countryIndex];
			}
			set
			{
				// FindIndex compares against the localized names. A null value or a name not in
				// the list gives -1, which is stored and then read back as Countries[0]. Unlike
				// the other setters, this one raises PropertyChanged even when the value is
				// unchanged.
				int countryIndex = Array.FindIndex(Countries, country => country.Equals(value));
				HomeDrawingRomHeaderClone.Country = countryIndex;
				OnPropertyChanged("Country");
			}
		}

		public string City
		{
			get { return HomeDrawingRomHeaderClone.City; }
			set
			{
				if (value == HomeDrawingRomHeaderClone.City)
					return;

				HomeDrawingRomHeaderClone.City = value;
				OnPropertyChanged("City");
			}
		}
		public string PostCode
		{
			get { return HomeDrawingRomHeaderClone.PostCode; }
			set
			{
				if (value == HomeDrawingRomHeaderClone.PostCode)
					return;

				HomeDrawingRomHeaderClone.PostCode = value;
				OnPropertyChanged("PostCode");
			}
		}
		public string Street
		{
			get { return HomeDrawingRomHeaderClone.Street; }
			set
			{
				if (value == HomeDrawingRomHeaderClone.Street)
					return;

				HomeDrawingRomHeaderClone.Street = value;
				OnPropertyChanged("Street");
			}
		}

		public string SecurityPhone
		{
			// Only the Number of the header's phone object is edited here. The name passed to
			// OnPropertyChanged is this view model's property name.
			get { return HomeDrawingRomHeaderClone.SecurityPhone.Number; }
			set
			{
				if (value == HomeDrawingRomHeaderClone.SecurityPhone.Number)
					return;

				HomeDrawingRomHeaderClone.SecurityPhone.Number = value;
				OnPropertyChanged("SecurityPhone");
			}
		}
		public string User1Phone
		{
			get { return HomeDrawingRomHeaderClone.User1Phone.Number; }
			set
			{
				if (value == HomeDrawingRomHeaderClone.User1Phone.Number)
					return;

				HomeDrawingRomHeaderClone.User1Phone.Number = value;
				OnPropertyChanged("User1Phone");
			}
		}
		public string User2Phone
		{
			get { return HomeDrawingRomHeaderClone.User2Phone.Number; }
			set
			{
				if (value == HomeDrawingRomHeaderClone.User2Phone.Number)
					return;

				HomeDrawingRomHeaderClone.User2Phone.Number = value;
				OnPropertyChanged("User2Phone");
			}
		}

		/// <summary>
		/// Joins degrees, minutes and seconds into decimal degrees, with the sign given apart, since
		/// degrees between -1 and 0 truncate to 0 and cannot carry it. Example: true, 12, 30, 45
		/// gives 12 + (30 + 45/60)/60 = 12.5125, returned as -12.5125. Degrees, minutes and seconds
		/// are used as magnitudes.
		/// </summary>
		private float FormLongitudeOrLatitude(bool isNegative, decimal deg, decimal min, decimal sec)
		{
			var result = (float)(Math.Abs(deg) + (min + sec / 60) / 60);

			return isNegative ? -result : result;
		}

		/// <summary>
		/// The fraction of a degree in whole seconds, rounded and without sign: 12.5125 gives 1845,
		/// that is 30 minutes and 45 seconds.
		/// </summary>
		private static int RoundedFractionSeconds(float value)
		{
			// The int cast truncates toward zero. So for -12.5125 the fraction is |-12.5125 -
			// (-12)| = 0.5125, and the result is the same 1845 as for 12.5125.
			var fraction = Math.Abs(value - (int)value);
			fraction *= 60;
			return (int)Math.Round(fraction * 60);
		}

		public decimal LongitudeDegrees
		{
			get
			{
				// The cast truncates toward zero, so -12.5125 gives -12. For values between -1 and
				// 0 this gives 0, and the sign survives only in the stored float.
				var integerPart = (int)HomeDrawingRomHeaderClone.Longitude;
				return integerPart;
			}
			set
			{
				// The new degrees are joined with the minutes and seconds read from the current
				// longitude, so changing one part keeps the other two. The sign is taken from the
				// new degrees.
				HomeDrawingRomHeaderClone.Longitude = FormLongitudeOrLatitude(value < 0, value, LongitudeMinutes, LongitudeSeconds);
			}
		}
		public decimal LongitudeMinutes
		{
			get
			{
				// Integer division of the rounded seconds, before widening to decimal: 1845 / 60 =
				// 30 whole minutes.
				return RoundedFractionSeconds(HomeDrawingRomHeaderClone.Longitude) / 60;
			}
			set
			{
				// Minutes keep the current sign of the longitude, because the degrees alone cannot
				// carry it when they are 0. Example: longitude -0.5 with minutes set to 15 gives
				// -(0 + (15 + 0/60)/60) = -0.25.
				HomeDrawingRomHeaderClone.Longitude = FormLongitudeOrLatitude(HomeDrawingRomHeaderClone.Longitude < 0, LongitudeDegrees, value, LongitudeSeconds);
			}
		}
		/// <summary>
		/// Seconds are what is left after whole minutes. Example: 30.75 minutes leaves 0.75, and
		/// 0.75 * 60 = 45. Fractions of a second are rounded to the nearest second.
		/// </summary>
		public decimal LongitudeSeconds
		{
			get
			{
				return RoundedFractionSeconds(HomeDrawingRomHeaderClone.Longitude) % 60;
			}
			set
			{
				// As with the minutes setter, the degrees and minutes are read from the current
				// longitude before it is replaced.
				HomeDrawingRomHeaderClone.Longitude = FormLongitudeOrLatitude(HomeDrawingRomHeaderClone.Longitude < 0, LongitudeDegrees, LongitudeMinutes, value);
			}
		}

		/// <summary>
		/// The latitude properties mirror the longitude ones, working on the header's Latitude
		/// float.
		/// </summary>
		public decimal LatitudeDegrees
		{
			get
			{
				var integerPart = (int)HomeDrawingRomHeaderClone.Latitude;
				return integerPart;
			}
			set
			{
				HomeDrawingRomHeaderClone.Latitude = FormLongitudeOrLatitude(value < 0, value, LatitudeMinutes, LatitudeSeconds);
			}
		}
		public decimal LatitudeMinutes
		{
			get
			{
				return RoundedFractionSeconds(HomeDrawingRomHeaderClone.Latitude) / 60;
			}
			set
			{
				HomeDrawingRomHeaderClone.Latitude = FormLongitudeOrLatitude(HomeDrawingRomHeaderClone.Latitude < 0, LatitudeDegrees, value, LatitudeSeconds);
			}
		}
		public decimal LatitudeSeconds
		{
			get
			{
				return RoundedFractionSeconds(HomeDrawingRomHeaderClone.Latitude) % 60;
			}
			set
			{
				HomeDrawingRomHeaderClone.Latitude = FormLongitudeOrLatitude(HomeDrawingRomHeaderClone.Latitude < 0, LatitudeDegrees, LatitudeMinutes, value);
			}
		}
		public TimeZoneInfo UTCZone
		{
			get { return HomeDrawingRomHeaderClone.UTCZone; }
			set
			{
				// TimeZoneInfo does not overload ==, so this compares references. A different
				// instance of the same zone still gets through and raises PropertyChanged.
				if (value == HomeDrawingRomHeaderClone.UTCZone)
					return;

				HomeDrawingRomHeaderClone.UTCZone = value;
				OnPropertyChanged("UTCZone");
			}
		}
		public bool IsSummerTimeUsed
		{
			get { return HomeDrawingRomHeaderClone.IsSummerTimeUsed; }
			set
			{
				if (value == HomeDrawingRomHeaderClone.IsSummerTimeUsed)
					return;

				HomeDrawingRomHeaderClone.IsSummerTimeUsed = value;
				OnPropertyChanged("IsSummerTimeUsed");
			}
		}

        public string HomerServerAddress
        {
            get { return HomeDrawingRomHeaderClone.HomerServerAddress; }
            set
            {
                if (value == HomeDrawingRomHeaderClone.HomerServerAddress)
                    return;

                HomeDrawingRomHeaderClone.HomerServerAddress = value;
                OnPropertyChanged("HomerServerAddress");
            }
        }

		public bool IsValid
		{
			// Read straight from the edited header, so it reflects edits made through every
			// property here.
			get { return HomeDrawingRomHeaderClone.IsValid; }
		}

		public ICommand AcceptCommand
		{
			get
			{
				// Created on the first read and reused afterwards. CanSave is evaluated each time
				// WPF queries the command, and the indexer above prompts such queries.
				if (fAcceptCommand == null)
					fAcceptCommand = new RelayCommand(Save, () => CanSave);

				return fAcceptCommand;
			}
		}
		private RelayCommand fAcceptCommand;

		public void Save()
		{
			// Replaces the drawing's header with the edited object itself. From here on, the
			// drawing and this view model refer to one instance.
			HomeDrawingViewModel.HomeDrawing.HomeDrawingRomHeader = HomeDrawingRomHeaderClone;
		}

		private bool CanSave
		{
			get { return IsValid; }
		}

		public ReadOnlyCollection<OptionViewModel<TemperatureUnits>> TemperatureUnits
		{
			get
			{
				// Built on the first read; later reads return the same collection.
				if (fTemperatureUnits == null)
					CreateAvailableTemperatureUnits();

				return fTemperatureUnits;
			}
		}

		void CreateAvailableTemperatureUnits()
		{
			// The handler is passed in so that each option reports its IsSelected changes to
			// TemperatureUnits_IsSelectedChanged.
			fTemperatureUnits = OptionViewModel<TemperatureUnits>.CreateAvailableOptions(TemperatureUnits_IsSelectedChanged);

			foreach (OptionViewModel<TemperatureUnits> optionViewModels in fTemperatureUnits)
			{
				// Marks the option whose value equals the header's current unit. The loop stops at
				// the first match, and if no option matches, none is selected.
				if (optionViewModels.GetValue().Equals(HomeDrawingRomHeaderClone.TemperatureUnit))
				{
					optionViewModels.IsSelected = true;
					return;
				}
			}
		}

		void TemperatureUnits_IsSelectedChanged(object sender, PropertyChangedEventArgs e)
		{
			OptionViewModel<TemperatureUnits> optionViewModels = (OptionViewModel<TemperatureUnits>)sender;
			// Only the option being selected writes the unit, and the one being deselected is
			// ignored. So the header ends with the newly chosen unit, whichever of the two
			// notifications comes first.
			if (optionViewModels.IsSelected)
				HomeDrawingRomHeaderClone.TemperatureUnit = optionViewModels.GetValue();
		}

		ReadOnlyCollection<OptionViewModel<TemperatureUnits>> fTemperatureUnits;

		public ReadOnlyCollection<OptionViewModel<LengthUnits>> LengthUnits
		{
			get
			{
				if (fLengthUnits == null)
					CreateAvailableLengthUnits();

				return fLengthUnits;
			}
		}

		void CreateAvailableLengthUnits()
		{
			// Same lazy setup as for the temperature units, applied to the header's LengthUnit.
			fLengthUnits = OptionViewModel<LengthUnits>.CreateAvailableOptions(LengthUnits_IsSelectedChanged);

			foreach (OptionViewModel<LengthUnits> optionViewModels in fLengthUnits)
			{
				if (optionViewModels.GetValue().Equals(HomeDrawingRomHeaderClone.LengthUnit))
				{
					optionViewModels.IsSelected = true;
					return;
				}
			}
		}

		void LengthUnits_IsSelectedChanged(object sender, PropertyChangedEventArgs e)
		{
			OptionViewModel<LengthUnits> optionViewModels = (OptionViewModel<LengthUnits>)sender;
			if (optionViewModels.IsSelected)
				HomeDrawingRomHeaderClone.LengthUnit = optionViewModels.GetValue();
		}

		ReadOnlyCollection<OptionViewModel<LengthUnits>> fLengthUnits;



		public ReadOnlyCollection<TimeZoneInfo> UTCTimeZones
		{
			get {
				// Read from the system on every access. The UTCZone chosen in the form is one of
				// the instances returned here.
				return TimeZoneInfo.GetSystemTimeZones();
			}
		}

	}
}
