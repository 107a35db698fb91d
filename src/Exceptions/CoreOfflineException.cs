/*
 * Exception signalling that the core is offline; it adds nothing beyond the three standard
 * exception constructors.
 */
#region

using System;

#endregion

namespace CORE.Exceptions
{
    public class CoreOfflineException : Exception
    {
        public CoreOfflineException()
        {
        }

        public CoreOfflineException(string message)
            : base(message)
        {
        }

        public CoreOfflineException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
