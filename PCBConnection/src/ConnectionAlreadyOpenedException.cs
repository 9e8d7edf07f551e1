using System;
using System.Runtime.Serialization;

namespace PCBConnection
{
	/// <summary>
	/// Exceptions that occur during execution of this class when the connection was aready open.
	/// </summary>
	[Serializable]
    public class ConnectionAlreadyOpenedException : ConnectionException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PCBConnection.ConnectionAlreadyOpenedException"/> class.
		/// </summary>
		public ConnectionAlreadyOpenedException() : base() { }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="PCBConnection.ConnectionAlreadyOpenedException"/> class with a specified error message.
		/// </summary>
		/// <param name="message"></param>
		public ConnectionAlreadyOpenedException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PCBConnection.ConnectionAlreadyOpenedException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public ConnectionAlreadyOpenedException(string message, Exception innerException)
            : base(message, innerException)
		{
		}
		
		/// <summary>
		/// Implements constructor for serialization and deserialization.
		/// </summary>
		/// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
		protected ConnectionAlreadyOpenedException(SerializationInfo info, StreamingContext context) 
			: base(info, context) {}
	}
}
