namespace NorbeTix.UI.Logging
{
    using System;
    using TorveNor;

    /// <summary>
    /// A set of extenders to allow for a very flexible way to submit log messages.
    /// </summary>
    public static class Extenders
    {
        // all objects get out basic log method for adding a tranmission to the trams.
        /// <summary>
        /// Sends the given object to the logging tram.
        /// </summary>
        /// <param name="body">The Object to log.</param>
        public static void Log(this object body)
        {
            // The object goes to the tram as is, with no severity wrapper, so its severity is
            // whatever the tram decides for a bare object.
            SilverLog.LoggingTram.Send(body);
        }
        
        /// <summary>
        /// Logs a message with a warning severity level.
        /// </summary>
        /// <param name="body">The Object to log.</param>
        public static void LogWarning(this object body)
        {
            // Exceptions keep their object on the LogData so the stack trace travels with the
            // message text.
            if (body is Exception)
            {
                var exception = (Exception)body;
                SilverLog.LoggingTram.Send(new LogData(LogSeverity.Warn, string.Empty, exception.Message) { Exception = exception });
            }
            else if (body != null)
            {
                // A null body is dropped without logging anything.
                SilverLog.LoggingTram.Send(new LogData(LogSeverity.Warn, string.Empty, body.ToString()));
            }
        }

        /// <summary>
        /// Extends the Slver Log with the ability to fatally and immediately log an Exception
        /// </summary>
        /// <param name="ex">The exception to log</param>
        public static void LogFatal(this Exception ex)
        {
            // No null check: calling this on a null exception throws NullReferenceException when
            // reading Message.
            SilverLog.LoggingTram.Send(new LogData(LogSeverity.Fatal, string.Empty, ex.Message) { Exception = ex });
        }
    }
}
