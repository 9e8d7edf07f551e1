/*
 * Pairs a display name with a required ICommand, so the UI can bind to it, for example as a
 * context-menu entry built by the pointer tools; the command cannot change after construction.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Controls;
using Divelements.SandRibbon;
using VelviBex.View.Commands;
using VelviBex.Command;
using VelviBex.ViewModel.Interface;
using VelviBex.Model.Interface;

namespace VelviBex.ViewModel
{
	public class CommandViewModel : ViewModelBase
	{
		public CommandViewModel( string displayName, ICommand command )
		{
			if ( command == null )
				throw new ArgumentNullException( "command" );

			DisplayName = displayName;
			Command = command;
		}

		public ICommand Command { get; private set; }
	}
}
