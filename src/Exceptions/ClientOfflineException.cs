/*
 * Exception for a client that cannot be reached; ClientKey is a settable property that none of the
 * constructors fills in.
 */
#region

using System;

#endregion

namespace CORE.Exceptions
{
    public class ClientOfflineException : Exception
    {
        public ClientOfflineException()
        {
        }

        public ClientOfflineException(string message)
            : base(message)
        {
        }

        public ClientOfflineException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public string ClientKey { get; set; }
    }
}
