/*
 * Exception that writes a debug entry to one shared log whenever it is built with a message, with
 * or without an inner exception; the parameterless and deserialization constructors write nothing.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor
{
    /// <summary>
    /// Exception that writes a debug entry to the Log when created with a message.
    /// </summary>
    [Serializable]
    public class LoggedException : Exception
    {
        public LoggedException()
        {
        }

        static Log log = new Log("[Possible Exception]");
        public LoggedException(string message) : base(message)
        {
            DoLog(message);
        }

        public LoggedException(string message, Exception innerException) : base(message, innerException)
        {
            DoLog(message);
        }

        protected LoggedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        private void DoLog(string message)
        {
            // Subclasses get their type name in front: InvalidIPAddressException("x") logs
            // "Exception Type:InvalidIPAddressException Message: x", while a plain LoggedException
            // logs only the message.
            if (GetType() != typeof(LoggedException))
            {
                log.Debug("Exception Type:" + GetType().Name + " Message: " + message);
                return;
            }
            log.Debug(message);
        }
    }
}
