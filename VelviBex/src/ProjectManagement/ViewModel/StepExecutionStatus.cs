/*
 * Holds a step's outcome: error status, success flag, message and progress maximum, all freely
 * settable.
 */
using Aldadex.Exceptions;

namespace VelviBex.ProjectManagement.ViewModel
{
    class StepExecutionStatus
    {
        #region Properties
        public ErrorStatus Status { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
        public int ProgressMax { get; set; }

        #endregion

        public enum ErrorStatus
        {
            /// <summary>
            /// Zero makes noError the default, so a new instance reports no error; projectEmpty and
            /// projectErrorLoading follow as 1 and 2.
            /// </summary>
            noError = 0,
            projectEmpty,
            projectErrorLoading
        }
    }
}
