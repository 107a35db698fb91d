/*
 * Exception for a problem tied to a named client, carrying the client name with the message and
 * inner exception.
 */
#region

using System;

#endregion

namespace CORE.Exceptions
{
    public class IssueException : Exception
    {
        public IssueException()
        {
        }

        public IssueException(string message)
            : base(message)
        {
        }

        public IssueException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Only this constructor sets ClientName; the other constructors leave it null.
        /// </summary>
        public IssueException(string clientName, string message, Exception inner)
            : base(message, inner)
        {
            ClientName = clientName;
        }

        public string ClientName { get; set; }
    }
}
