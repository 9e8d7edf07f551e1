using System;
using System.Collections.Generic;
using System.Text;
using VelviBex.Model;

namespace VelviBex.ServerManagement.Classes.ServerCommands
{
    /// <summary>
    /// Runs a script on the server. The request is the script name followed by the parameters
    /// (strings length-prefixed as in every command); the reply is the exit code of the script
    /// (one byte, 0 for success) followed by its text output, one response entry per line.
    /// </summary>
    public class ScriptCommand : CommandInfo
    {
        /// <summary>
        /// Identify the script that'll be run on the server.
        /// </summary>
        public ScriptType scriptType;

        /// <summary>
        /// Definition of a method that will handle responses for a script.
        /// </summary>
        /// <param name="t">Script to whom the response corresponds.</param>
        /// <param name="s">Output lines of the script.</param>
        /// <param name="executionStatus">True when the script ended with success.</param>
        public delegate void HandleResponse(ScriptType t, List<string> s, bool executionStatus);

        /// <summary>
        /// Event that'll be raised when the script responds.
        /// </summary>
        public event HandleResponse OnResponse;

        /// <summary>
        /// Set a method to handle result received.
        /// </summary>
        public HandleResponse ResponseMethod
        {
            set { OnResponse += value; }
        }

        /// <summary>
        /// Sends the script to the server and waits for its reply, as BasicCommand does.
        /// </summary>
        public override void Run()
        {
            ConToPcb.Singleton.RunScript(PrepareCommand());

            byte[] buffer = WaitForReply(RecCommandsEvents.RunScript);

            List<string> response = ParseResponse(buffer);

            if (OnResponse != null)
            {
                OnResponse(scriptType, response, ExecutionStatus);
            }
        }

        /// <summary>
        /// Builds the bytes of the request: the script name, then the parameters.
        /// </summary>
        /// <returns>Byte array containing the script name and its parameters</returns>
        protected override byte[] PrepareCommand()
        {
            List<byte> list = new List<byte>();
            AddBytes(scriptType.ToString(), ref list);
            AddParameters(ref list);
            return list.ToArray();
        }

        /// <summary>
        /// Reads the exit code into ExecutionStatus and splits the output into lines; empty lines
        /// are dropped.
        /// </summary>
        /// <param name="data">Data received from the server</param>
        /// <returns>Output lines of the script</returns>
        protected override List<string> ParseResponse(byte[] data)
        {
            // A reply with no exit code counts as a failed run.
            ExecutionStatus = (data != null && data.Length > 0 && data[0] == 0);

            List<string> ret = new List<string>();
            if (data != null && data.Length > 1)
            {
                foreach (string line in Encoding.ASCII.GetString(data, 1, data.Length - 1).Split('\n'))
                {
                    if (line.TrimEnd('\r') != "")
                        ret.Add(line.TrimEnd('\r'));
                }
            }
            return ret;
        }

        /// <summary>
        /// Check if the script ran with success, if the returned script corresponds to the one sent and if the length of the response is what expected
        /// </summary>
        /// <param name="returnedType">The script of the response</param>
        /// <param name="responseList">The returned lines</param>
        /// <param name="executionStatus">The execution status of the script</param>
        /// <param name="expectedType">The expected script of the response</param>
        /// <param name="expectedResponseLength">The expected number of lines, set to 0 for not checking</param>
        /// <returns>True if error, false otherwise</returns>
        public static bool CheckError(ScriptType returnedType, List<string> responseList, bool executionStatus, ScriptType expectedType, int expectedResponseLength)
        {
            return (!executionStatus || expectedType != returnedType || (expectedResponseLength > 0 && (responseList == null || responseList.Count < expectedResponseLength)));
        }
    }
}
