using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;

namespace PCBConnection
{
    /// <summary>
    /// Emulation of pcb connection for testing purposes.
    /// </summary>
    internal class Emulation : PCBConnectionBase, IEmulator
    {
		#region Members
		private bool iOpened;
		private readonly object iSyncRoot = new object();

		private volatile Thread iExecutorThread;

        private List<RecordData> RecordQueue
        {
            get { return this.fRecordQueue; }
            set { this.fRecordQueue = value; }
        }
        private List<RecordData> fRecordQueue;

        private List<ExecutorData> ExecutorQueue
        {
            get { return this.fExecutorQueue; }
            set { this.fExecutorQueue = value; }
        }
        private List<ExecutorData> fExecutorQueue;

        private class RecordData
        {
            /// <summary>
            /// Expected data in SendBuf as byte array.
            /// </summary>
            public byte[] ExpectedSend
            {
                get { return this.fExpectedSend; }
                set { this.fExpectedSend = value; }
            }
            private byte[] fExpectedSend;

            /// <summary>
            /// Expected data buffer to be returned after receiveing Expected send buffer in SendBuf. And delays between returns if required.
            /// </summary>
            public IList<EmulatorExpectedReturnBuffer> ExpectedReturns
            {
                get { return this.fExpectedReturns; }
                set { this.fExpectedReturns = value; }
            }
            private IList<EmulatorExpectedReturnBuffer> fExpectedReturns;
        }

        private class ExecutorData
        {
            /// <summary>
            /// Expected return buffer to be returned when expected milliseconds specified have passed.
            /// </summary>
			public byte[] ExpectedReturn
			{
				get { return this.fExpectedReturn; }
				set { this.fExpectedReturn = value; }
			}
			private byte[] fExpectedReturn;

            /// <summary>
            /// Milliseconds to return expected return specified
            /// </summary>
			public double MillisecondsToReturn
			{
				get { return this.fMillisecondsToReturn; }
            set { this.fMillisecondsToReturn = value; }
        }
			private double fMillisecondsToReturn;
		}
		#endregion

		#region Constructor

		/// <summary>
		/// Constructs an instance of the Emulation class with emulated connection specific parameters.
		/// </summary>
		/// <param name="connConf">EmulatedConnectionConfig class or dictionary of parameters.</param>
		internal Emulation(IDictionary<string, string> connConf)
		{
            // Both queues exist from construction onward, so Record can be called before Open.
            this.iOpened = false;
            this.RecordQueue = new List<RecordData>();
            this.ExecutorQueue = new List<ExecutorData>();
		}
		#endregion

        #region Public Methods
        /// <summary>
        /// Record data for emulation record and return data. During emulation of a device this is most usefull method.
        /// Use this method if you required multiple returns with delays.
        /// </summary>
        /// <param name="expectedSend">Expected send data buffer</param>
        /// <param name="expectedReturns">Expected returns data buffer and delays if required, cannot be null, to return the ReturnDelay equals TimeSpan.Zero</param>
        /// <exception cref="Emulator">RecordEmulation method is only valid for the Emulation connection type.</exception>
        /// <exception cref="IndexOutOfRangeException">An IndexOutOfRangeException exception is thrown if lists do not meet criteria.</exception>
        public void Record(byte[] expectedSend, IList<EmulatorExpectedReturnBuffer> expectedReturns)
        {
            lock (this.iSyncRoot)
            {
                // A null expectedSend schedules its replies at once, without waiting for a
                // matching send; in this case expectedReturns must not be null.
                if (expectedSend != null)
                {
                    RecordQueue.Add(new RecordData { ExpectedSend = expectedSend, ExpectedReturns = expectedReturns });
                }
                else
                {                    
                    foreach (EmulatorExpectedReturnBuffer buffer in expectedReturns)
                    {
                        ExecutorQueue.Add(new ExecutorData() { ExpectedReturn = buffer.Buffer, MillisecondsToReturn = buffer.ReturnDelay.TotalMilliseconds });
                    }
                }
            }
        }

        #endregion

        public override void Open()
		{
            if (this.Opened)
                throw new ConnectionAlreadyOpenedException("Emulation Connection Already Opened And In Use.");

			this.iOpened = true;

            // A new executor thread starts on every Open; Close only clears the flag, and the old
            // thread leaves its loop within about 100 ms.
            this.iExecutorThread = new Thread(new ThreadStart(ExecutorRun));
            this.iExecutorThread.Start();
		}

        public override void Close()
		{
			if (!this.Opened)
				return;

			this.iOpened = false;

            // The thread is not joined, so a reply can still be raised shortly after Close
            // returns.
            this.iExecutorThread = null;
		}

        protected override bool IsConnectionOpened()
        {
            return this.iOpened;
        }

        public override void SendBuf(byte[] buf, int count)
        {
            if (!this.Opened)
                throw new Exception("Connection is not opened.");
 
            lock (this.iSyncRoot)
            {
                for (int x = 0; x < RecordQueue.Count; x++)
                {
					byte[] expectedSend = RecordQueue[x].ExpectedSend;
                    // Only recordings whose length equals count are compared, so a send is never
                    // matched by a recorded prefix.
                    if (count != expectedSend.Length)
                        continue;

                    //Byte by byte analysis
                    bool fail = true;
					// In this loop, fail is true when the bytes match; a mismatch sets it to false
					// and moves on to the next recording.
					for (int i = 0; i < expectedSend.Length; i++)
                    {
                        if (buf[i] != expectedSend[i])
                        {
                            fail = false;
                            break;
                        }
                    }

                    if (!fail)
                        continue;

					// A recording with null replies is consumed silently, and the send is
					// acknowledged with no reply.
					if (RecordQueue[x].ExpectedReturns == null)
					{
						RecordQueue.RemoveAt(x);
						return;
					}
					
					foreach (EmulatorExpectedReturnBuffer buffer in RecordQueue[x].ExpectedReturns)
					{
						ExecutorQueue.Add(new ExecutorData() { ExpectedReturn = buffer.Buffer, MillisecondsToReturn = buffer.ReturnDelay.TotalMilliseconds });
					}
                    // Only the first matching recording is used and removed, so two identical
                    // recordings answer two successive sends in order.
                    RecordQueue.RemoveAt(x);

                    return;
                }
            }
        }

        public override void SendBuf(byte[] buf, int count, int startIndex)
        {
            if (!this.Opened)
                throw new Exception("Connection is not opened.");
            if (count <= 0)
                throw new ArgumentException("count cannot be 0 or less.");
            if (startIndex < 0 || startIndex + count > buf.Length)
                throw new ArgumentException("startIndex is not in valid range.");
          
            // The slice is copied so the matching loop can compare from index 0 against the
            // recorded bytes.
            byte[] buf1 = new byte[count];
            for (int i = startIndex; i < count + startIndex; i++)
                buf1[i - startIndex] = buf[i];
			SendBuf(buf1, count);
        }

        public override ConnectionTypes GetConnectionType()
        {
            return ConnectionTypes.Emulation;
        }

        public override string Describe()
        {
            return "";
        }

        private void ExecutorRun()
        {
            while (this.iOpened && this.iExecutorThread == Thread.CurrentThread)
            {
                // Timing has 100 ms resolution: a 250 ms delay fires on the third tick, at about
                // 300 ms, and a zero delay fires on the first tick.
                Thread.Sleep(100);

                lock (this.iSyncRoot)
                {
                    if (this.iExecutorThread != Thread.CurrentThread)
                        break;
                    List<int> toRemoveLst = new List<int>();

                    for (int x = 0; x < ExecutorQueue.Count; x++)
                    {
                        // Each due reply is raised inside the lock, so a handler that calls
                        // SendBuf or Record on another thread would deadlock, while one on this
                        // thread re-enters the lock.
                        ExecutorQueue[x].MillisecondsToReturn -= 100;
                        if (ExecutorQueue[x].MillisecondsToReturn <= 0)
                        {
                            this.OnReceived(ExecutorQueue[x].ExpectedReturn, ExecutorQueue[x].ExpectedReturn.Length);
                            toRemoveLst.Add(x);
                        }
                    }

                    //reverse the retrive index order to prevent mixup of of index elements
                    //during retrival after reverse first elements will be processed first from the end.
                    toRemoveLst.Reverse();

                    // Indices are removed in descending order, so earlier removals never shift the
                    // positions still to be removed.
                    foreach (int index in toRemoveLst)
                    {
                        int x = index;
                        ExecutorQueue.RemoveAt(x);
                    }
                }
            }
        }
    }
}
