using System;

namespace Utils.Threading
{
    /// <summary>
    /// Specific exception to catch only this lock-related exceptions without
    /// the risk of closing some external 'dangerous' context.
    /// </summary>
    public class LockTimeoutException : Exception
    {
        public LockTimeoutException()
        {
        }

        public LockTimeoutException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException, so code catching this type still sees
        /// the cause.
        /// </summary>
        public LockTimeoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
