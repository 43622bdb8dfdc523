using System;

namespace VMOLibrary.Exceptions
{
    /// <summary>
    /// An error of the add-in's own, with a message for the log.
    /// </summary>
    public class VMOException : Exception
    {
        public VMOException(string message)
            : base(message)
        {
        }

        public VMOException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The server refused the account's credentials.
    /// </summary>
    public class VMONotAuthenticatedException : VMOException
    {
        public VMONotAuthenticatedException(string message)
            : base(message)
        {
        }
    }
}
