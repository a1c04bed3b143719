using System;
using System.Collections.Generic;
using System.Text;

namespace TorveNor
{
    /// <summary>
    /// Use an object of this class as a stream when you don't have a way to save an actually log of what was
    /// happening, so instead you can record messages along the way, and return this object - and whomever is 
    /// connecting you can consume the object using just whatever messages/logs it knows how to process
    /// </summary>
	/// @MethodIgnoreForLoopback
    public class LogMessageSink
    {
        /// <summary>
        /// When is stamped with local time as the entry is created, not when it is printed.
        /// </summary>
        public class LogMessageStructure
        {
            public string Message;
            public string StackTrace;
            public DateTime When = DateTime.Now;
        }
        
        List<LogMessageStructure> messages = new List<LogMessageStructure>();

        public LogMessageSink()
        {

        }
        public LogMessageSink(string message)
        {
            AddLogMessage(message);
        }

        /// <summary>
        /// Capturing the stack is optional because Environment.StackTrace is costly. Entries
        /// without it print only the time and the message.
        /// </summary>
        public void AddLogMessage(string message, bool captureStack = false)
        {
            LogMessageStructure lms = new LogMessageStructure();
            lms.Message = message;
            if (captureStack)
            {
                lms.StackTrace = System.Environment.StackTrace;
            }
            messages.Add(lms);
        }

        public LogMessageStructure[] Messages 
        { 
            // Returns a copy, so callers cannot change the stored list. The list itself is not
            // locked.
            get { return this.messages.ToArray(); } 
        }


        public override string ToString()
        {
            StringBuilder text = new StringBuilder();

            foreach (LogMessageStructure lms in this.Messages)
            {
                text.Append(lms.When).Append("  ").AppendLine(lms.Message);
                if (lms.StackTrace != null)
                {
                    text.AppendLine(lms.StackTrace);
                }
            }

            return text.ToString();
        }
    }
}
