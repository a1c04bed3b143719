using System;

namespace TorveNor
{
	/// <summary>
	/// A BusinessRuleException is an exception thrown when the logic for an Action
	/// element fails to complete due to a needed business condition not being met.
	/// </summary>
	public class BusinessRuleException : Exception
	{
		/// <summary>
		/// Prefixed to every message, so a message of "x" becomes "[BusinessRule] x".
		/// </summary>
		protected const string BUSINESS_RULE = "[BusinessRule]";

        private string title;
        private string richName;
        private string richDescription;
        private string platformEntityTypeName;
        private string platformEntityId;

		public BusinessRuleException(string reason) : base(BUSINESS_RULE +" " + reason)
        {
        }

		public BusinessRuleException(string reason, Exception innerException)
			: base(BUSINESS_RULE +" "+ reason, innerException)
		{
		}

        /// <summary>
        /// The title is the 'exception name' displayed in the error dialog
        /// </summary>
        public string Title
        {
            get
            {
                // Falls back to a fixed title when none was set, so this never returns null.
                return this.title ?? "Business Rule Exception";
            }
            set
            {
                this.title = value;
            }
        }

        /// <summary>
        /// Describes the exact reason why this exception was thrown in human terms.
        /// If null, then the "Message" term will be displayed instead.
        /// </summary>
        public string RichName
        {
            get
            {
                // With no rich name set, this returns the prefixed Message, for example
                // "[BusinessRule] x", not the bare reason.
                return this.richName ?? this.Message;
            }
            set
            {
                this.richName = value;
            }
        }

        /// <summary>
        /// A more specific explaination of what has occurred.  This can be used
        /// to detail values or hierachies that help explain the exact situation.
        /// </summary>
        public string RichDescription
        {
            get
            {
                // May be null; it has no fallback, unlike Title and RichName.
                return this.richDescription;
            }
            set
            {
                this.richDescription = value;
            }
        }

        /// <summary>
        /// Entity type that should be highlighted in the platform exception dialog, usually the
        /// node or data type in which the exception occurred.
        /// </summary>
        public string PlatformEntityTypeName
        {
            get
            {
                return this.platformEntityTypeName;
            }
            set
            {
                this.platformEntityTypeName = value;
            }
        }

        /// <summary>
        /// Entity ID that should be highlighted in the platform exception dialog, usually the
        /// node or data type ID (including version number) in which the exception occurred.
        /// </summary>
        public string PlatformEntityId
        {
            get
            {
                return this.platformEntityId;
            }
            set
            {
                this.platformEntityId = value;
            }
        }
	}

    /// <summary>
    /// Business Rule Exception relating to when a Task is assigned to a user but
    ///   the user collection when queried does not find the task.  This may be caused
    ///   by the user has missing or inadequate permissions in the User Collection.
    /// </summary>
	public class AssignmentNotAssignedToUserException : BusinessRuleException
    {
        /// <summary>
        /// The reason gets the same "[BusinessRule]" prefix added by the base class.
        /// </summary>
        public AssignmentNotAssignedToUserException(string reason)
			: base(reason)
		{
		}

        public AssignmentNotAssignedToUserException(string reason, Exception innerException)
			: base(reason, innerException)
		{
		}
    }
}
