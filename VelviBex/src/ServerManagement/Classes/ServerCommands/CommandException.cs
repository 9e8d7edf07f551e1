using System;

namespace VelviBex.ServerManagement.Classes.ServerCommands
{
    /// <summary>
    /// The exception that is thrown when a error for executing a command ocurred.
    /// </summary>
    public class CommandExecutionException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CommandExecutionException()
        {}
    }

    /// <summary>
    /// The exception that is thrown when a error for getting results from a command ocurred.
    /// </summary>
    public class CommandResultException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CommandResultException()
        {}
    }

    /// <summary>
    /// The exception that is thrown when a error timeout ocurred.
    /// </summary>
    public class CommandTimeoutException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CommandTimeoutException()
        {}
    }

    /// <summary>
    /// The exception that is thrown when a error expected UUID ocurred.
    /// </summary>
    public class CommandUUIDErrorException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CommandUUIDErrorException()
        {}
    }

    /// <summary>
    /// The exception that is thrown when a user commands an erroed preogramming.
    /// </summary>
    public class CommandProgrammingException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CommandProgrammingException()
        {}
    }
}
