/*
 * Wraps a PCBConnectionBase object behind the public IByteSenderReceiver interface, passing open,
 * close, send and describe calls on to it and re-raising its Received and ConnectionLost events as
 * its own. The wrapped object is set once in the constructor, whose assignment subscribes to its
 * events, and the forwarding members do nothing or return false or null when it is null.
 */
namespace PCBConnection
{
    public class Connection : IByteSenderReceiver
    {
        internal Connection(PCBConnectionBase connObj)
        {
            ConnectionObject = connObj;
        }

        public void Open()
        {
            // Open is only forwarded when not already open, so repeated calls never reach the
            // wrapped object twice.
            if (ConnectionObject != null)
                if (!Opened) ConnectionObject.Open();
        }
        public void Close()
        {
            if (ConnectionObject != null)
                if (Opened) ConnectionObject.Close();
        }
        public bool Opened
        {
            get
            {
                if (ConnectionObject == null)
                    return false;
                else
                    return ConnectionObject.Opened;
            }
        }

        public void SendBuf(byte[] buf, int count)
        {
            if (ConnectionObject != null) ConnectionObject.SendBuf(buf, count);
        }
        public void SendBuf(byte[] buf, int count, int startIndex)
        {
            if (ConnectionObject != null) ConnectionObject.SendBuf(buf, count, startIndex);
        }

        public event OnReceiveHandler Received;
        
        public event OnConnectionLostHandler ConnectionLost;

        public string ConnectionDescription()
        {
            if (ConnectionObject != null)
                return ConnectionObject.Describe();
            else
                return null;
        }
        /// <summary>
        /// Nullable so that a missing wrapped object yields null instead of a real connection type.
        /// </summary>
        public ConnectionTypes? ConnectionType()
        {
            if (ConnectionObject != null)
                return ConnectionObject.GetConnectionType();
            else
                return null;
        }
        internal PCBConnectionBase GetUnderlyingConnection()
        {
            return ConnectionObject;
        }
              
        private PCBConnectionBase fConnectionObject;
        private PCBConnectionBase ConnectionObject
        {
            get { return fConnectionObject; }
            // Assigning a non-null object hooks this wrapper's handlers to its events; without
            // this, received bytes and connection loss would never reach subscribers of this
            // class.
            set
            {
                fConnectionObject = value;
                if (fConnectionObject != null)
                {
                    fConnectionObject.Received += new PCBConnectionBase.OnReceiveHandler(DoReceive);
                    fConnectionObject.ConnectionLost += new PCBConnectionBase.OnConnectionLostHandler(DoConnectionLost);
                }
            }
        }
        private void DoReceive(byte[] buf, int count)
        {
            // With no subscribers, incoming data is simply dropped.
            if (Received!=null)
                Received(buf, count);
        }
        private void DoConnectionLost()
        {
            if (ConnectionLost != null)
                ConnectionLost();
        }
    }
}
