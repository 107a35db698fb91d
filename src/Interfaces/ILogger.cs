/*
 * Declares the four logging calls: errors from an exception or a message, events, and plain
 * messages, each written at its own level.
 */
using System;

namespace CORE.Interfaces
{
    /// <summary>
    /// ILogManager builds on this interface and adds settings to these calls.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Takes an exception as the message and uses the ToString() method to write the log.
        /// </summary>
        /// <param name="exp"></param>
        void LogError(Exception exp);
        /// <summary>
        /// Writes the supplied message as an Error level message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        void LogError(string message);
        /// <summary>
        /// Writes the supplied message as an Event level message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        void LogEvent(string message);
        /// <summary>
        /// // Writes the supplied message as an Message leve message.
        /// </summary>
        /// <param name="message">The message to log.</param>
        void LogMessage(string message);
    }

}
