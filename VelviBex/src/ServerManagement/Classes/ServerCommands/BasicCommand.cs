using System;
using System.Collections.Generic;
using VelviBex.Model;
using VelviBex.Utils;
using System.Threading;

namespace VelviBex.ServerManagement.Classes.ServerCommands
{
    /// <summary>
    /// Implementation of the basic command.
    /// </summary>
    public class BasicCommand : CommandInfo
    {
        /// <summary>
        /// Identify the command that'll be sent to the server.
        /// </summary>
        public RecCommandsEvents commandId;

        /// <summary>
        /// Definition of a method that will handle responses for a certain command.
        /// </summary>
        /// <param name="t">Identification of the command to who the response correspond.</param>
        /// <param name="s">Response data.</param>
        public delegate void HanldeResponse(RecCommandsEvents t, List<string> s);

        /// <summary>
        /// Event that'll be raise when the command (that does returns values) responds.
        /// </summary>
        public event HanldeResponse OnResponse;

        /// <summary>
        /// Set a method to handle result received.
        /// </summary>
        public HanldeResponse ResponseMethod
        {
            // Each assignment adds a handler; assigning the same method twice makes it run twice.
            set { OnResponse += value; }
        }

        /// <summary>
        /// Executes the other of the command.
        /// </summary>
        public override void Run()
        {
            //Sends the command to the server
            switch (commandId)
            {
                case RecCommandsEvents.GeoPositionGet:
                    ConToPcb.Singleton.SendGeoPositionGet();
                    break;

                case RecCommandsEvents.GeoPositionSet:
                    ConToPcb.Singleton.SendGeoPositionSet(PrepareCommand());
                    break;

                case RecCommandsEvents.MainInfo:
                    ConToPcb.Singleton.SendMainInfo();
                    break;

                case RecCommandsEvents.MainName:
                    ConToPcb.Singleton.SendMainName(PrepareCommand());
                    break;

                case RecCommandsEvents.ChangeConnectionAuthKeyRet:
                    ConToPcb.Singleton.SendNewConnectionAuthorizationKey(PrepareCommand());
                    break;

                // Nothing is sent for these two, but Run still waits for a reply and times out if
                // none comes.
                case RecCommandsEvents.ProjectInfo:
                    break;

                case RecCommandsEvents.RunScript:
                    break;
            }


            byte[] buffer = WaitForReply(commandId);
            
            // ParseResponse may return null; the handlers below then receive null.
            List<string> response = ParseResponse(buffer);

            #region Supporting response
            if (OnResponse != null)
            {
                OnResponse(commandId, response);
            }
            #endregion
        }

        /// <summary>
        /// Builds the bytes of the command from its parameters.
        /// </summary>
        /// <returns>Byte array containing the parameters of the command</returns>
        protected override byte[] PrepareCommand()
        {
            List<byte> list = new List<byte>();
            AddParameters(ref list);
            return list.ToArray();
        }

        /// <summary>
        /// Handles the response of the command.
        /// </summary>
        /// <param name="data">Data received from the server</param>
        /// <returns>List of the response values of the command</returns>
        protected override List<string> ParseResponse(byte[] data)
        {
            List<string> ret = null;

            switch (commandId)
            {
                case RecCommandsEvents.GeoPositionGet:
                    /*
                     * In binary two floats in little indian, 4 bytes in each.
                     * Latitude and Longitude
                     */
                    float lat = 0, lon = 0;
                    // Missing or short data is reported as two zero values, not as an error.
                    if (data != null && data.Length >= 8)
                    {
                        // BitConverter reads in the machine's byte order, which must match the
                        // device's little-endian floats.
                        lat = BitConverter.ToSingle(data, 0);
                        lon = BitConverter.ToSingle(data, 4);
                    }

                    // Uses the current culture's decimal separator; 8.6 gives "08.6000" and -8.6
                    // gives "-08.6000".
                    ret = new List<string>() { lat.ToString("00.0000"), lon.ToString("00.0000")};

                    break;
                case RecCommandsEvents.GeoPositionSet:
                    break;
                case RecCommandsEvents.MainInfo:
                    if (data != null)
                    {
                        ret = new List<string>();
                        //Each response have a length as a prefix
                        int index = 0;
                        // Example: bytes [3,'a','b','c',1,'x'] give ["abc","x"]. A zero prefix
                        // gives an empty string.
                        while (index < data.Length)
                        {
                            int count = (int)data[index];
                            // A prefix longer than the bytes left stops parsing; entries read
                            // before it are kept.
                            if (count > data.Length - index - 1)
                                break;
                            byte[] s = new byte[count];
                            Array.Copy(data, index + 1, s, 0, count);
                            string val = System.Text.Encoding.ASCII.GetString(s);
                            ret.Add(val);
                            index += count + 1;
                        }
                    }
                    break;
                case RecCommandsEvents.MainName:
                    break;
                case RecCommandsEvents.ChangeConnectionAuthKeyRet:
                    ret = new List<string>();

                    string res = ServerManagement_Res.Error;

                    // Only a first byte of 1 means success; empty or missing data counts as
                    // failure.
                    if (data != null && data.Length > 0 && data[0] == 1)
                    {
                        res = ServerManagement_Res.Ok;
                    }
                    else
                    {
                        // Nothing shown sets ExecutionStatus back to true, so a reused instance
                        // keeps the failure.
                        ExecutionStatus = false;
                    }

                    ret.Add(res);

                    break;
                case RecCommandsEvents.ProjectInfo:
                    break;
                case RecCommandsEvents.RunScript:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Check if the returned command Id corresponds to the command sent and if the length of the response is what expected
        /// </summary>
        /// <param name="returnedType">The returned command Id of the response</param>
        /// <param name="responseList">The return data</param>
        /// <param name="expectedType">The expected command Id of the response</param>
        /// <param name="expectedResponseLength">The expected length of the response, set to 0 for not checking</param>
        /// <returns>True if error, false otherwise</returns>
        public static bool CheckError(RecCommandsEvents returnedType, List<string> responseList, RecCommandsEvents expectedType, int expectedResponseLength)
        {
            // True means error. A length of 0 skips the count check; otherwise a null list or one
            // with fewer items fails.
            return (expectedType != returnedType || (expectedResponseLength > 0 && (responseList == null || responseList.Count < expectedResponseLength)));
        }
    }
}
