using System;

namespace VelviBex.Model.ObjectIdGenerators
{
    /// <summary>
    /// Thrown when a generator has no free id left.
    /// </summary>
    public class NoFreeIdException : Exception
    {
        public NoFreeIdException(string message) : base(message)
        {
        }

        public NoFreeIdException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public string GeneratorName { get; set; }
    }

    /// <summary>
    /// Thrown when an id asked for is not in the generator's free pool.
    /// </summary>
    public class IdNotAvailableException : Exception
    {
        public IdNotAvailableException(string message) : base(message)
        {
        }

        public int RequestedId { get; set; }
        public string GeneratorName { get; set; }
    }

    /// <summary>
    /// Thrown when an id handed back is not in use in the generator.
    /// </summary>
    public class IdNotUsedException : Exception
    {
        public IdNotUsedException(string message) : base(message)
        {
        }

        public int RequestedId { get; set; }
        public string GeneratorName { get; set; }
    }
}
