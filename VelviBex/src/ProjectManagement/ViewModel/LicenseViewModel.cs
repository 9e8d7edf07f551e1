/*
 * License dialog view model that loads the license text from an embedded resource matching the UI
 * language and derives the dialog result from the Agree and Disagree choices rather than from the
 * close parameter. When the agree buttons are visible, closing is allowed only with a true
 * parameter.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace VelviBex.ProjectManagement.ViewModel
{
    public class LicenseViewModel : DialogViewModelBase
    {
        public Visibility AgreeButtonsVisibility { get; set; }
        public string LicenseText { get; set; }

        public Nullable<bool> Agree
        {
            get { return _agree; }
            set
            {
                if (_agree != value)
                {
                    _agree = value;
                    this.OnPropertyChanged("Agree");
                }
            }
        }
        private Nullable<bool> _agree = null;

        public Nullable<bool> Disagree
        {
            get { return _disagree; }
            set
            {
                if (_disagree != value)
                {
                    _disagree = value;
                    this.OnPropertyChanged("Disagree");
                }
            }
        }
        private Nullable<bool> _disagree = null;

        /// <summary>
        /// With Agree and Disagree both false, neither branch assigns, so DialogResult keeps its
        /// previous value.
        /// </summary>
        protected override void Close(bool param)
        {
            // By operator precedence this reads as (no choice made) or (Disagree is true).
            if (!this.Agree.HasValue && !this.Disagree.HasValue || this.Disagree.HasValue && this.Disagree.Value)
                this.DialogResult = false;
            else
            {
                if (this.Agree.HasValue && this.Agree.Value)
                    this.DialogResult = true;
            }

        }

        protected override bool CanClose(bool param)
        {
            // Without the agree buttons the dialog acts as a plain viewer and can always close.
            if (this.AgreeButtonsVisibility != Visibility.Visible)
                return true;
            return param;
        }

        public LicenseViewModel(Visibility visibility)
        {
            this.AgreeButtonsVisibility = visibility;
            string fileLoc = null;
            Stream licFileStream = null;
            if (LEL.Localization.LocalizeDictionary.Instance.Culture != null)
            {
                // With a German culture this looks for "VelviBex.de.license.txt".
                fileLoc = string.Format("VelviBex.{0}.license.txt", LEL.Localization.LocalizeDictionary.Instance.Culture.TwoLetterISOLanguageName);
                licFileStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(fileLoc);
            }
            // The English resource is the fallback when no culture is set or no resource exists
            // for the language, and it is looked up in the calling assembly.
            if (licFileStream == null)
            {
                fileLoc = "VelviBex.en.license.txt";
                licFileStream = Assembly.GetCallingAssembly().GetManifestResourceStream(fileLoc);
            }
            StreamReader licFile = new StreamReader(licFileStream);
            this.LicenseText = licFile.ReadToEnd();
            licFile.Close();
        }
    }
}
