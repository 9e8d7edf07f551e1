/*
 * Adds a required ICommand to an option view model, so a selectable option can also run an action.
 * The short constructor leaves the sort value unset, so CompareTo orders such options by display
 * name.
 */
using System;
using System.Windows.Input;
using VelviBex.ViewModel;
using System.ComponentModel;

namespace VelviBex.ViewModel
{
	public class OptionCommandViewModel<TValue> : OptionViewModel<TValue>
	{ 
		public OptionCommandViewModel( string displayName, TValue value, ICommand command )
			: this( displayName, value, command, UNSET_SORT_VALUE )
		{
		}

		public OptionCommandViewModel( string displayName, TValue value, ICommand command, int sortValue)
			: base( displayName, value, sortValue )
		{
			if ( command == null )
				throw new ArgumentNullException( "command" );

			DisplayName = displayName;
			Command = command;
		}

		public ICommand Command { get; private set; }
	}
}
