using System;
using System.ComponentModel;

namespace VelviBex.CommonData
{
    /// <summary>
    /// Object with notification of changes on the properties
    /// </summary>
    public class NotificationObject : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///  Raise Property Changed event
        /// </summary>
        /// <param name="propertyName"> property name</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The event is null when no handler is attached; invoking it without this check would
            // throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Properties

        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        #endregion
        
        #region Methods

        /// <summary>
        /// Calls to this method are compiled only in DEBUG builds, so release builds skip the
        /// reflection lookup entirely.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (string.IsNullOrEmpty(propertyName))
                return;

            // The lookup runs against the runtime type, so properties declared on derived classes
            // are found too.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                // The flag defaults to false, so an unknown name is ignored unless a derived class
                // overrides the property to return true.
                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        #endregion
    }
}
