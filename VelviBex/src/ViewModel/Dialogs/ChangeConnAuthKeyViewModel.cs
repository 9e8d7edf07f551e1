/*
 * Lets a dialog enter a new connection authorization key, validate it, and send it to the board.
 * Validation runs through IDataErrorInfo: a binding asks the indexer for one property name and
 * gets back a message, or null when the value is acceptable. ChangeKey sends an MD5 digest of the
 * key through the shared ConToPcb connection. It then waits for the matching reply event and
 * records the outcome in a caller-supplied ChangeStatus.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Security.Cryptography;
using VelviBex.Model;

namespace VelviBex.ViewModel.Dialogs
{
    public class ChangeConnAuthKeyViewModel : ViewModelBase, IDataErrorInfo
    {
        #region Interface members
        #region Validation

        /// <summary>
        /// Only "NewConnectionAuthorizationKey" is validated; any other property name returns null,
        /// so it never shows an error.
        /// </summary>
        public string this[string propertyName]
        {
            get { return this.GetValidationError(propertyName); }
        }

        /// <summary>
        /// Always null, so no object-level error is reported; errors surface only per property
        /// through the indexer.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        private string GetValidationError(string propertyName)
        {
            string error = null;

            switch (propertyName)
            {
                case "NewConnectionAuthorizationKey":
                    error = this.ValidateNewConnectionAuthorizationKey();
                    break;
            }
            return error;
        }

        /// <summary>
        /// Null or empty keys get the "cannot be empty" message first, then keys under 6 characters
        /// get the "too short" one; "abc12" (5 chars) fails and "abc123" passes.
        /// </summary>
        private string ValidateNewConnectionAuthorizationKey()
        {
            if (String.IsNullOrEmpty(this.NewConnectionAuthorizationKey))
            {
                return ChangeConnAuthKeyViewModel_Res.AuthKeyCannotBeEmpty;
            }

            if (this.NewConnectionAuthorizationKey.Length <6)
            {
                return ChangeConnAuthKeyViewModel_Res.AuthKeyIsToShort;
            }

            return null;
        }
        #endregion
        #endregion
        public string NewConnectionAuthorizationKey
        {
            get
            {
                return this.fNewConnectionAuthorizationKey;
            }
            set
            {
                this.fNewConnectionAuthorizationKey = value;
                // Raising the notification makes a bound view query the indexer again, so the
                // validation message follows every edit.
                this.OnPropertyChanged("NewConnectionAuthorizationKey");
            }
        }
        string fNewConnectionAuthorizationKey;

        /// <summary>
        /// Encoding.GetBytes throws on a null string, so the key must be set before this is called;
        /// only the 16-byte MD5 digest of its UTF-8 bytes goes over the connection, never the key
        /// text.
        /// </summary>
        public void ChangeKey (ChangeConnAuthKeyViewModel.ChangeStatus status)
        {
            MD5 md5 = new MD5CryptoServiceProvider ();

            byte[] newKeyMd5 = md5.ComputeHash (Encoding.UTF8.GetBytes (this.NewConnectionAuthorizationKey));

            ConToPcb.Singleton.SendNewConnectionAuthorizationKey (newKeyMd5);

            byte[] data;
            // Waits up to 10 seconds for the change-key reply; a false result is treated as a
            // timeout.
            if (ConToPcb.Singleton.WaitForEvent (RecCommandsEvents.ChangeConnectionAuthKeyRet, TimeSpan.FromSeconds (10), out data) == false)
            {
                status.WereChanged = false;
                status.AdditionalErrorInfo = ChangeConnAuthKeyViewModel_Res.Status_AdditionalErrorInfo_TimeoutDuringWaitingForResponse;
            }
            else
            {
                // Success requires a reply of exactly one byte equal to 1; a null payload, a
                // longer payload or any other byte value counts as a refusal.
                if((data != null) && (data.Length == 1) && (data[0] == 1))
                    status.WereChanged = true;
                else
                {
                    status.WereChanged = false;
                    status.AdditionalErrorInfo = ChangeConnAuthKeyViewModel_Res.Status_AdditionalErrorInfo_AuthKeyWasNotChangedSuccessfully;
                }
            }
        }

        /// <summary>
        /// Filled in by ChangeKey; on success only WereChanged is set, so AdditionalErrorInfo keeps
        /// whatever the caller put there.
        /// </summary>
        public class ChangeStatus
        {
            public bool WereChanged { get; set; }
            public Exception CatchedException { get; set; }
            public string AdditionalErrorInfo { get; set; }
        }
    }
}
