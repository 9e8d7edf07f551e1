using System;
using System.ComponentModel;

namespace PCBConnection
{
    /// <summary>
    /// Base class for the physical connections.
    /// </summary>
    internal abstract class PCBConnectionBase
    {
        #region Delegates

        /// <summary>
        /// Handler for when connection was lost.
        /// </summary>
        public delegate void OnConnectionLostHandler();

        /// <summary>
        /// Handler for when something is received from device.
        /// </summary>
        /// <param name="buf">Data buffer that was received from device</param>
        /// <param name="count">Count of data received on buffer</param>
        public delegate void OnReceiveHandler(byte[] buf, int count);
        #endregion

        #region Events
        /// <summary>
        /// Both events are backed by private delegates, so subclasses can raise them only through
        /// OnReceived and OnConnectionLost.
        /// </summary>
        private OnReceiveHandler OnReceiveEvent;
        private OnConnectionLostHandler OnConnectionLostEvent;
        #endregion

        #region Properties

        /// <summary>
        /// Returns true if Connection is opened.
        /// </summary>
        public bool Opened
        {
            // Opened is computed on every read through IsConnectionOpened, so it always reflects
            // the current state of the subclass.
            get { return this.IsConnectionOpened(); }
        }
        #endregion

        #region Events

        /// <summary>
        /// Event for when something is received from device.
        /// </summary>
        public event OnReceiveHandler Received
        {
            add { this.OnReceiveEvent += value; }
            remove { this.OnReceiveEvent -= value; }
        }

        /// <summary>
        /// Event for when connection was lost.
        /// </summary>
        public event OnConnectionLostHandler ConnectionLost
        {
            add { this.OnConnectionLostEvent += value; }
            remove { this.OnConnectionLostEvent -= value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Open the current connection.
        /// </summary>
        public abstract void Open();
        
        /// <summary>
        /// Close an open connection.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Send 'count' number of bytes from the given buffer down the PCB connection.
        /// </summary>
        /// <param name="buf">Byte array buffer where data to be sent is</param>
        /// <param name="count">Count of data to be sent from buffer</param>
        public abstract void SendBuf(byte[] buf, int count);

        /// <summary>
        /// Send 'count' number of bytes from the given buffer beginning on starting index down the PCB connection.
        /// </summary>
        /// <param name="buf">Byte array buffer where data to be sent is</param>
        /// <param name="count">Count of data to be sent from buffer</param>
        /// <param name="startIndex">Start index in byte array from where to start sending</param>
        public abstract void SendBuf(byte[] buf, int count, int startIndex);

        /// <summary>
        /// Returns the type of connection from ConnectionTypes
        /// </summary>
        /// <returns></returns>
        public abstract ConnectionTypes GetConnectionType();

        /// <summary>
        /// Allows for the connection type to provide a description of the connection.
        /// </summary>
        /// <returns>Description of the connection.</returns>
        public abstract string Describe();
        #endregion

        #region Abstract and Virtual Methods
        /// <summary>
        /// Abstract method to be implemented in decending classes.
        /// Provides means to check for openned connection status.
        /// </summary>
        /// <returns>Returns true if connection is openned otherwise false</returns>
        protected abstract bool IsConnectionOpened();

        /// <summary>
        /// Wrapper method around event invoke
        /// </summary>
        /// <param name="buf">Data buffer that was received from device</param>
        /// <param name="count">Count of data received on buffer</param>
        protected virtual void OnReceived(byte[] buf, int count)
        {
            // Handlers run on whatever thread raises the event; for Emulation that is its executor
            // thread, and it happens while the emulator lock is held.
            if (this.OnReceiveEvent != null)
                this.OnReceiveEvent(buf, count);
        }

        /// <summary>
        /// Wrapper method around event invoke
        /// </summary>
        protected virtual void OnConnectionLost()
        {
            // Does nothing when no handler is attached, so losing the connection goes unnoticed
            // unless something subscribes.
            if (this.OnConnectionLostEvent != null)
                this.OnConnectionLostEvent();
        }
        #endregion
    }
}
