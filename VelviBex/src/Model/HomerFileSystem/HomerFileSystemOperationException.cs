/*
 * Exception thrown by HomerFileSystem transfers. It carries a result code (timeout or PCB error)
 * and a message taken from the localized resources.
 */
using System;

namespace VelviBex.Model.HomerFileSystem
{
    public class HomerFileSystemOperationException : Exception
    {
        private readonly HomerFileSystemOperationResultCode fResult;
        private readonly string fErrorMessage;
    
        /// <summary>
        /// The message is stored in ErrorMessage and is not passed to the base constructor. So
        /// Exception.Message keeps its default text, and handlers need ErrorMessage and Result for
        /// the details.
        /// </summary>
        public HomerFileSystemOperationException(HomerFileSystemOperationResultCode result, string errorMessage)
        {
            fResult = result;
            fErrorMessage = errorMessage;
        }

        public HomerFileSystemOperationResultCode Result
        {
            get { return fResult; }
        }

        public string ErrorMessage
        {
            get { return fErrorMessage; }
        }
    }
}
