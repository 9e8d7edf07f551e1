using System.Windows;
using System.Windows.Controls;
using VelviBex.Model;

namespace VelviBex.View
{
	public partial class ApplicationMainView
	{
        /// <summary>
        /// Marking the event handled keeps the empty ToolTip from opening; the balloon adorner
        /// shows the connection state instead.
        /// </summary>
        private void connectionLed_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (ConToPcb.Singleton.IsOpened)
                DisplayConnectionAdorner(ApplicationMainView_Res.connectionLed_ConnectionIsOpened_ToolTip + "\n" + ConToPcb.Singleton.ConnectionDescription);
            else
                DisplayConnectionAdorner(ApplicationMainView_Res.connectionLed_ConnectionIsClosed_ToolTip);
            
            e.Handled = true;
        }
	}
}
