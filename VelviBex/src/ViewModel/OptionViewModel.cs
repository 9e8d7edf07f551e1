/*
 * Represents one selectable value of type TValue with a display name, an optional sort value and a
 * selection flag that raises change notification. The static factory turns each member of an enum
 * type into such an option. It tries to replace each member name with a localized string looked up
 * under the key TypeName_MemberName and returns the options sorted. Ordering puts options with an
 * explicit sort value first, ascending, and then the unset ones alphabetically by display name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Resources;
using Utils.Localisation;
using HEL;
using LEL.Localization;
using VelviBex.ViewModel;
using VelviBex.Resources.Strings;
using System.Reflection;
using VelviBex.Model;
using System.Windows.Documents;
using System.Windows.Controls;
using Microsoft.Win32;
using ALDADEX;
using ALDADEX.Download;
using log4net;
using VelviBex.View.Views;
using VelviBex.ViewModel.Models;
using VelviBex.Model.Transfer_Models;
using VelviBex.ViewModel.Models.Templates;
using VelviBex.ViewModel.UserManagement;
using WELLERO.VectorDrawingManager.Models;
using WELLERO.VectorDrawingManager;

namespace VelviBex.ViewModel
{
	public class OptionViewModel<TValue>
		: ViewModelBase, IComparable<OptionViewModel<TValue>>
	{
		#region Constructors

		public OptionViewModel( string displayName, TValue value )
			: this( displayName, value, UNSET_SORT_VALUE )
		{
		}

		public OptionViewModel( string displayName, TValue value, int sortValue )
		{
			DisplayName = displayName;
			iValue = value;
			iSortValue = sortValue;
		}

		#endregion // Constructors

		#region Public Members

		/// <summary>
		/// Throws ArgumentException when TValue is not an enum. A non-null handler is attached to
		/// every created option, so one handler observes IsSelected changes across the whole set.
		/// </summary>
		public static ReadOnlyCollection< OptionViewModel< TValue > > CreateAvailableOptions(
			System.ComponentModel.PropertyChangedEventHandler handler )
		{
			Type type = typeof( TValue );
			if ( !type.IsEnum )
			{
				throw new ArgumentException( // ResX - ok
					string.Format( OptionViewModel_Res.Exception_TypeIsNotAnEnum,
								   type.Name ));
			}

			var availableProtocols = new List< OptionViewModel< TValue > >();

			// Enum.GetValues and Enum.GetNames return members in the same order, so index i pairs
			// each value with its own name.
			TValue[] values = ( TValue[] )Enum.GetValues( type );
			string[] names = Enum.GetNames( type );

			string enumTypeName = type.ToString(); // e.g. HEL.Class.ROMClass
			// Keeps only the text after the last dot; a name with no dot makes LastIndexOf return
			// -1, and the whole name is kept.
			enumTypeName = enumTypeName.Substring( enumTypeName.LastIndexOf( '.' ) + 1 );
			// enumTypeName such as Class

			for ( int valueIndex = 0; valueIndex < values.Length; ++valueIndex )
			{
				string displayName = names[ valueIndex ];

				try
				{
					// if resource is not localized, it throws an exception and shows original name of resource
					string resourceKey = enumTypeName + "_" + names[valueIndex];
					displayName = LocalizeDictionary.Instance.GetLocizedObject<string>(
							LocalizeDictionary.Instance.GetAssemblyName( typeof( Resources.Strings.EnumResStrings ).Assembly ),
							"ResStrings",
							resourceKey,
							true,
							LocalizeDictionary.Instance.Culture );
				}
				catch ( ArgumentException )
				{
					// do noting, as translation is not important enough to necessarily interrupt this data processing
				}

				var protocolViewModel = new OptionViewModel< TValue >( displayName, values[ valueIndex ] );
				if ( handler != null )
					protocolViewModel.PropertyChanged += handler;
				availableProtocols.Add( protocolViewModel );
			}
			// Every option built here has the unset sort value, so this sort leaves the list
			// alphabetical by localized display name.
			availableProtocols.Sort();

			return new ReadOnlyCollection< OptionViewModel< TValue > >(availableProtocols);
		}

		#region WPF Specific Members

		///// <summary>
		///// Gets/sets where this item is selected in the UI.
		///// </summary>
		public bool IsSelected
		{
			get
			{
				return iIsSelected;
			}
			set
			{
				// Skips unchanged values so that no redundant PropertyChanged is raised.
				if ( value == iIsSelected )
					return;
				iIsSelected = value;
				OnPropertyChanged( "IsSelected" );
			}
		}

		public int SortValue
		{
			get
			{
				return iSortValue;
			}
		}

		#endregion // WPF Specific Members

		#endregion // Public Members

		#region Internal Methods

		/// <summary>
		/// Gets the value.
		/// NOTE: This method is not a property since WCF does not support
		///       serializable generic properties.
		/// </summary>
		internal TValue GetValue()
		{
			return iValue;
		}

		#endregion // Internal Methods

		#region Protected Properties

		/// <summary>
		/// Int32.MinValue marks that no sort value was given, so an explicit sort value of
		/// Int32.MinValue behaves exactly like unset.
		/// </summary>
		protected const int UNSET_SORT_VALUE = Int32.MinValue;

		#endregion // Protected Members

		#region Private Members

		private bool iIsSelected;
		private readonly int iSortValue;
		private readonly TValue iValue;

		#endregion // Private Members

		#region IComparable< OptionViewModel > Members

		/// <summary>
		/// Returns -1 when other is null. If both sort values are set, they decide; if both are
		/// unset, the display names decide. Otherwise the option with a set value comes first: sort
		/// 5 against unset gives -1, and unset against sort 5 gives 1.
		/// </summary>
		public int CompareTo( OptionViewModel< TValue > other )
		{
			if ( other == null )
				return - 1;

			if ( SortValue == UNSET_SORT_VALUE && other.SortValue == UNSET_SORT_VALUE )
			{
				return DisplayName.CompareTo( other.DisplayName );
			}
			if ( SortValue != UNSET_SORT_VALUE && other.SortValue != UNSET_SORT_VALUE )
			{
				return SortValue.CompareTo( other.SortValue );
			}
			// SortValue != UNSET_SORT_VALUE && iOther.SortValue == UNSET_SORT_VALUE
			if ( SortValue != UNSET_SORT_VALUE )
			{
				return - 1;
			}
			return 1;
		}

		#endregion // IComparable< OptionViewModel > Members
    }
}
