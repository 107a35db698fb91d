/*
 * Exception for errors reported by a named client, carrying that client's name alongside the usual
 * message and inner exception.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace CORE.Exceptions
{
    public class ClientException : Exception
    {
        public ClientException()
        {
        }

        public ClientException(string message)
            : base(message)
        {
        }

        public ClientException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public ClientException(string clientName, string message, Exception inner)
        : base(message, inner)
        {
            ClientName = clientName;
        }

        public string ClientName { get; set; }

        /// <summary>
        /// Builds a three-line message joined by \n: Fill("lab", "save failed", "timeout") gives
        /// "From:    lab", "Message: save failed" and "Error:   timeout". ClientName and the inner
        /// exception stay unset.
        /// </summary>
        public static ClientException Fill(string clientName, string message, string errorMessage)
        {
            List<string> messages = new List<string>();
            messages.Add("From:    " + clientName);
            messages.Add("Message: " + message);
            messages.Add("Error:   " + errorMessage);
            return new ClientException(String.Join("\n", messages.ToArray()));

        }
    }
}
