using System;

namespace VelviBex.ProjectManagement.ViewModel
{
	/// <summary>
	/// Contains information about the status of the connection and the reason of the problem.
	/// </summary>
	public class ConnectionStatus
	{
		/// <summary>
		/// Gets or sets a value indicating whether this instance is connected.
		/// </summary>
		/// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
		public bool IsConnected { get; set; }
		/// <summary>
		/// Gets or sets the <see cref="System.Exception"/> which was caught.
		/// </summary>
		/// <value>The <see cref="System.Exception"/> which was caught.</value>
		public Exception CatchedException { get; set; }

		/// <summary>
		/// Gets or sets the additional error information.
		/// </summary>
		/// <value>The additional error information.</value>
		public string AdditionalErrorInfo { get; set; }
	}
}
