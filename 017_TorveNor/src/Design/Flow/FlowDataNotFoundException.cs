using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Throw this exception when cannot find flow data
    /// </summary>
    public class FlowDataNotFoundException : Exception
    {
		/// <summary>
		/// Initializes a new instance of the FlowDataNotFoundException class.
		/// </summary>
		public FlowDataNotFoundException() { }

		/// <summary>
		/// Initializes a new instance of the FlowDataNotFoundException class with the given message.
		/// </summary>
		/// <param name="message"></param>
		public FlowDataNotFoundException(string message) : base(message) { }
        /// <summary>
        /// Wraps a lower-level failure so the cause stays reachable through InnerException while
        /// the message describes the missing flow data.
        /// </summary>
        public FlowDataNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
