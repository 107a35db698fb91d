/*
 * Exception for journal failures that can carry the JournalRecord involved, so a handler can
 * inspect that record.
 */
#region

using System;
using CORE.Synchronizing;

#endregion

namespace CORE.Exceptions
{
    public class JournalException : Exception
    {
        public JournalException()
        {
        }

        public JournalException(string message)
            : base(message)
        {
        }

        public JournalException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Sets Journal but takes no inner exception; the other constructors leave Journal null.
        /// </summary>
        public JournalException(string message, JournalRecord journal)
            : base(message)
        {
            Journal = journal;
        }

        public JournalRecord Journal { get; set; }
    }
}
