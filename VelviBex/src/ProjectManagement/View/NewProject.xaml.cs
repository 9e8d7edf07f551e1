using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Text.RegularExpressions;
using Resources=VelviBex.ProjectManagement.View.NewProject_Res;
using Divelements.SandRibbon;
using HomerVersioning;
using HomerConfiguration;
using VelviBex.Utils.Event;
using VelviBex.View.Dialogs;
using VelviBex.ProjectManagement.Model;


namespace VelviBex.ProjectManagement.View
{
	/// <summary>     
	/// Classe permettant d'afficher la boîte de dialogue pour la création d'un nouveau projet
	/// </summary>
	public partial class NewProject : RibbonWindow
	{
		#region Attributs
		private ProjectModel projectModel;
		#endregion
		/// <summary>
		/// Constructeur
		/// </summary>
		public NewProject(ProjectModel projectModel)
		{
			this.projectModel = projectModel;

			this.InitializeComponent();
		
			// Assigne à cette fenêtre le style définit pour le Ribbon
			Ribbon.SetColorScheme(this, Divelements.SandRibbon.RibbonColorScheme.Aero);
		}

		#region Evénements
		/// <summary>
		/// Méthode appelée à la fermeture de la boîte de dialogue
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void RibbonWindow_Closing(object sender, CancelEventArgs e)
		{
		}

        void ok_Click(object sender, RoutedEventArgs e)
        {
            // The name is trimmed before the check, so leading and trailing spaces never count: "
            // Salon 2 " passes and is stored as "Salon 2". The first character must be a letter or
            // digit, so an empty or all-space entry is rejected. Only ASCII letters pass, so
            // accented letters are refused.
            if (!Regex.IsMatch(this.name.Text.Trim(),"^[a-zA-Z0-9][a-zA-Z0-9 ]*$"))
            {  
				VelviBex.View.Dialogs.MessageBox.Show(
				NewProject_Res.invalid,
				NewProject_Res.title,
				VelviBex.View.Dialogs.MessageBoxButton.OK,
				System.Windows.MessageBoxImage.Hand,
				false);
            } else {
                // Setting DialogResult on a dialog shown modally already closes it; the name is
                // still assigned before the window goes.
                this.DialogResult = true;
                projectModel.Name=this.name.Text.Trim();
				this.Close();
            }
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
        }
        #endregion

        /// <summary>
        /// Méthode permettant de réduire la fenêtre propriétaire quand on réduit la boîte de dialogue
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void RibbonWindow_StateChanged(object sender, EventArgs e)
		{
			// Owner must be set by the caller, otherwise minimizing this window throws.
			if(this.WindowState==WindowState.Minimized) {
						
				// on réduit également la fenêtre propriétaire
				this.Owner.WindowState=WindowState.Minimized;
			}
		}
        private void name_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed character is blocked unless it is an ASCII letter, digit or space. Pasted
            // text does not raise this event, which is why ok_Click checks the whole name again.
            e.Handled=!Regex.IsMatch(e.Text,"^[a-zA-Z0-9 ]$");
        }

        
    }
}
