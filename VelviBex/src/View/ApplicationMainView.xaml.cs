/*
 * The connection LED shows its state as a balloon instead of a tooltip, and the element picker
 * starts drag-and-drop of the picked entry.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelviBex.Model;
using VelviBex.ViewModel;

namespace VelviBex.View
{
	public partial class ApplicationMainView
	{
        /// <summary>
        /// Shows the connection state through DisplayConnectionAdorner; marking the event handled
        /// keeps WPF from opening the regular tooltip.
        /// </summary>
        private void connectionLed_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (ConToPcb.Singleton.IsOpened)
                DisplayConnectionAdorner(ApplicationMainView_Res.connectionLed_ConnectionIsOpened_ToolTip + "\n" + ConToPcb.Singleton.ConnectionDescription);
            else
                DisplayConnectionAdorner(ApplicationMainView_Res.connectionLed_ConnectionIsClosed_ToolTip);
            
            e.Handled = true;
        }

        /// <summary>
        /// Moving the mouse with the left button pressed over a picker entry starts dragging it;
        /// HCMainCanvas takes the dropped OneVEInPickerViewModel and places the element.
        /// </summary>
        private void VEPicker_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            // ContainerFromElement maps the element under the mouse to its ListBoxItem and gives
            // null over parts of the list outside any item.
            ListBoxItem container = ItemsControl.ContainerFromElement((ListBox)sender, (DependencyObject)e.OriginalSource) as ListBoxItem;
            if (container == null)
                return;

            OneVEInPickerViewModel pickedItem = container.DataContext as OneVEInPickerViewModel;
            if (pickedItem != null)
                DragDrop.DoDragDrop(container, pickedItem, DragDropEffects.Copy);
        }
	}
}
