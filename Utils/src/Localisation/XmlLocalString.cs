/*
 * Represents a localisable phrase keyed by Id that serialises to XML, resolving its text through
 * XmlStringProvider and falling back to DefaultPhrase. Setting DefaultPhrase while Id is empty
 * generates an Id, so Id should be set first if a chosen key is wanted.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;




namespace Utils.Localisation
{
    [Serializable]
    public class XmlLocalString : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Calls to this are dropped unless DEBUG is defined; it throws when TypeDescriptor finds
        /// no property of that name.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // verify that the property is valid
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string message = "Invalid property name: " + propertyName;
                throw new Exception(message);
            }
        }


        public XmlLocalString()
        {
            Id = string.Empty;
        }

        public string Id { get; set; }

        [XmlIgnore]
        public string Phrase
        {
            get
            {
                // Uses the provider's text only when it has an entry for this Id; otherwise
                // DefaultPhrase, possibly null, is returned.
                if (XmlStringProvider.HasPhraseForId(this.Id))
                    return XmlStringProvider.GetLocalizedString(this.Id);
                return DefaultPhrase;
            }
        }
    

        private string fDefaultPhrase;

        public string DefaultPhrase
        {
            get { return fDefaultPhrase; }
            set 
            { 
                fDefaultPhrase = value;
                if (Id == string.Empty)
                    Id = System.Guid.NewGuid().ToString().Substring(0, 6);
                OnPropertyChanged("DefaultPhrase");
            }
        }

        private XmlLocalStringType fType;

        [XmlAttribute]
        public XmlLocalStringType Type
        {
            get { return fType; }
            set 
            {
                // Unchanged values raise no event, whereas DefaultPhrase notifies on every
                // assignment.
                if (fType == value)
                    return;
                fType = value;
                OnPropertyChanged("Type"); 
            }
        }

    }
}
