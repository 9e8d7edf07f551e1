using System;

namespace VelviBex.Model
{
    /// <summary>
    /// Thrown when a project does not fit into the controller's ROM or RAM vector.
    /// </summary>
    public class MemVectorSizeOverflowException : Exception
    {
        public MemVectorSizeOverflowException(string message) : base(message)
        {
        }
    }
}
