using System;
using System.Collections.Generic;
using System.Text;
using VelviBex.Model;

namespace VelviBex.ServerManagement.Classes.ServerCommands
{
    /// <summary>
    /// Classe abstrata mãe de outros comandos (BasicComands, CommandFirmwareSend, CommandFirmwareGet).
    /// </summary>
    public abstract class CommandInfo
    {
        /// <summary>
        /// Define os parametros a serem passados na construção do comando
        /// </summary>
        public List<object> parameters;

        /// <summary>
        /// In seconds; BasicCommand multiplies it by 1000 when progress reports are on.
        /// </summary>
        private int timeoutSec;

        private bool executionStatus;
        private int timeoutGranulationMiliseconds;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CommandInfo()
        {
            // Defaults: 10 second timeout, strings length-prefixed, no progress reports.
            AddLength = true;
            TimeoutSec = 10;
            ExecutionStatus = true;
            TimeoutGranulationMiliseconds = 0;
        }

        /// <summary>
        /// Timeout of the command execution.
        /// </summary>
        public int TimeoutSec
        {
            get { return timeoutSec; }
            set { timeoutSec = value; }
        }

        /// <summary>
        /// Get the excution status of the command.
        /// </summary>
        public bool ExecutionStatus
        {
            get { return executionStatus; }
            protected set { executionStatus = value; }
        }

        /// <summary>
        /// Get or set value in miliseconds for the client to send progress events to the caller (some event besides the normal response is expected to arrive wthing some time).
        /// If zero, the client doesn't send the events; if the command timedout an CommandTimeoutException is thrown
        /// </summary>
        public int TimeoutGranulationMiliseconds
        {
            get { return timeoutGranulationMiliseconds; }
            set { timeoutGranulationMiliseconds = value; }
        }

        /// <summary>
        /// Definition of the Handler used for informing about the advance of a long operation, see the TimeoutGranulationMiliseconds property
        /// </summary>
        /// <param name="remainigMilieconds">How much time are left for the full operation to finish</param>
        public delegate void CommandProgressHandler(int remainigMilieconds);

        /// <summary>
        /// Called by the client internally for setting the time left for an operation to complete
        /// </summary>
        /// <param name="remainingMiliseconds">Remaining time</param>
        protected static void OnCommandProgress(int remainingMiliseconds)
        {
            // The event is static, so each subscriber receives the progress of every command of
            // every instance.
            if (CommandProgress != null)
                CommandProgress(remainingMiliseconds);

        }

        /// <summary>
        /// Event raised for informing about the time left for a long operation to complete
        /// </summary>
        public static event CommandProgressHandler CommandProgress;

        #region Support
        /// <summary>
        /// Get or set if a string added must be pre added with the length of the string.
        /// </summary>
        public bool AddLength
        {
            get { return addLength; }
            set { addLength = value; }
        }
        private bool addLength;

        /// <summary>
        /// Add bytes of s plus the length as a prefix.
        /// </summary>
        /// <param name="s">String for being added.</param>
        /// <param name="bytes">List of byte for receiving the result.</param>
        protected void AddBytes(string s, ref List<byte> bytes)
        {
            // The prefix is one byte, so the length of a string over 255 characters is stored
            // modulo 256.
            if (AddLength)
            {
                //O tamanho inserido é do número de caracteres (ANSI ou ASCII)
                bytes.Add((byte)s.Length);
            }

            //O tamanho do buffer é calculado pelo número de bytes que cada caracter ocupa
            bytes.AddRange(Encoding.ASCII.GetBytes(s));
        }

        /// <summary>
        /// Add the parameters to the list of bytes to be sent to the server.
        /// </summary>
        /// <param name="bytes">List of byte for receiving the result.</param>
        protected void AddParameters(ref List<byte> bytes)
        {
            if (parameters != null)
            {
                // Parameters are written in list order with no separator; the receiver depends on
                // that order.
                foreach (object o in parameters)
                {
                    if (o is string)
                    {
                        AddBytes(o as string, ref bytes);                        
                    }
                    else
                    {
                        // Elements other than strings must be byte arrays, written as is. A null
                        // or other type gives a null array here, and AddRange throws
                        // ArgumentNullException.
                        bytes.AddRange(o as byte[]);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Compile the command into a array of bytes that'll be send to the server.
        /// </summary>
        /// <returns>Byte array containing the command for the server.</returns>
        protected abstract byte[] PrepareCommand();

        /// <summary>
        /// Run the command possible sending an event for progress.
        /// </summary>
        public abstract void Run();

        /// <summary>
        /// Process response from the server.
        /// </summary>
        /// <param name="data">Containing the data received.</param>
        /// <returns>List of string representing the response of the Run.</returns>
        protected abstract List<String> ParseResponse(byte[] data);

        /// <summary>
        /// Waits for the server's reply to a command just sent: in TimeoutGranulationMiliseconds
        /// slices, reporting the remaining time, or in one wait of TimeoutSec.
        /// </summary>
        /// <param name="replyEvent">The reply that ConToPcb raises for the command.</param>
        /// <returns>The data of the reply.</returns>
        protected byte[] WaitForReply(RecCommandsEvents replyEvent)
        {
            System.Threading.Thread.Sleep(100);

            byte[] buffer = null;

            if (TimeoutGranulationMiliseconds > 0)
            {
                int total = TimeoutSec * 1000;

                // Example: 10 s and 1000 ms slices give 11 waits, from 10000 down to 0 remaining.
                // The last report is -1000, just before the throw.
                while (total >= 0)
                {
                    if (ConToPcb.Singleton.WaitForEvent(replyEvent, TimeSpan.FromMilliseconds(TimeoutGranulationMiliseconds), out buffer))
                        break;

                    total -= TimeoutGranulationMiliseconds;

                    OnCommandProgress(total);
                }

                // Reached with total >= 0 only when a reply arrived, even on the last slice.
                if (total < 0)
                    throw new CommandTimeoutException();
            }
            else
            {
                if (!ConToPcb.Singleton.WaitForEvent(replyEvent, TimeSpan.FromSeconds(TimeoutSec), out buffer))
                    throw new CommandTimeoutException();
            }

            return buffer;
        }
    }

}
