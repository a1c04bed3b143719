using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Logged exception with an optional integer code; the code is 0 unless a constructor or the
    /// setter sets it.
    /// </summary>
    [Serializable]
    public class FrameworkException : LoggedException
    {
        private int errorCode;

        /// <summary>
        /// The specific code for the error.
        /// </summary>
        public int ErrorCode
        {
            get { return this.errorCode; }
            set { this.errorCode = value; }
        }

        /// <summary>
        /// Construct a FrameworkException without an error code or message.
        /// </summary>
        public FrameworkException()
            : base()
        {
        }

        /// <summary>
        /// Constructor that takes an error code.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        public FrameworkException(int errorCode)
        {
            this.errorCode = errorCode;
        }

        /// <summary>
        /// Constructor that takes an error code and a detailed message.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="message">The detailed message.</param>
        public FrameworkException(int errorCode, string message)
            : base(message)
        {
            this.errorCode = errorCode;
        }

        /// <summary>
        /// De-serialization constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public FrameworkException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Prefixes the message with "[BusinessRule] " so these errors stand out in the message text.
    /// </summary>
    public class BusinessRuleFrameworkException : FrameworkException
    {
        public BusinessRuleFrameworkException(int errorcode, string reason) : base(errorcode, "[BusinessRule] " + reason)
        {

        }
    }
}
