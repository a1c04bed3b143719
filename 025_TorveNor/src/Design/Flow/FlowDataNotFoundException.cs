using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Indicates that requested flow data could not be found.
    /// </summary>
    public class FlowDataNotFoundException : Exception
    {
        /// <summary>
        /// Parameterless form, with the default exception message.
        /// </summary>
        public FlowDataNotFoundException()
        {
        }

        /// <summary>
        /// Carries only a message; no flow id is stored on this exception.
        /// </summary>
        public FlowDataNotFoundException(string message) : base(message)
        {
        }

        public FlowDataNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
