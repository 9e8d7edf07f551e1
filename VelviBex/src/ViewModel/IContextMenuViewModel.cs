using System.Collections.Generic;
using System.Windows;

namespace VelviBex.ViewModel
{
    /// <summary>
    /// Builds the commands of the canvas context menu; the project and the remote control each
    /// have their own.
    /// </summary>
    public interface IContextMenuViewModel
    {
        /// <summary>
        /// The commands of the menu to show, by kind.
        /// </summary>
        IDictionary<ContextMenuCommandType, IList<ViewModelBase>> Commands { get; set; }

        /// <summary>
        /// Rebuilds Commands for a click at the point; true when there is something to show.
        /// </summary>
        bool InitializeCommands(Point point);

        /// <summary>
        /// Shows a ready-made set of commands.
        /// </summary>
        void Initialize(IDictionary<ContextMenuCommandType, IList<ViewModelBase>> commands);

        void AttachHomeDrawingViewModel(HomeDrawingViewModel hdvl);
    }
}
