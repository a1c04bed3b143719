/*
 * Exception for business-rule violations: the reason-based constructors put the [BusinessRule]
 * token and a space before the reason. Callers can attach a title, a rich name and description,
 * and a platform entity type and id after construction. The subclass reuses both reason
 * constructors unchanged.
 */
using TorveNor.Design.Flow;
using System;
using System.Runtime.Serialization;

namespace TorveNor
{
	[Serializable]
	public class BusinessRuleException : Exception
	{
		/// <summary>
		/// The token to put at the front of a BusinessRuleException message.
		/// </summary>
		public const string BUSINESS_RULE = "[BusinessRule]";
		private string title;

		public BusinessRuleException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Example: reason "Name missing" gives the Message "[BusinessRule] Name missing".
		/// </summary>
		public BusinessRuleException(string reason) : base(BUSINESS_RULE + ' ' + reason)
		{
		}

		public BusinessRuleException(string reason, Exception innerException) : base(BUSINESS_RULE + ' ' + reason, innerException)
		{
		}

		/// <summary>
		/// Gets or sets the title of this BusinessRuleException.
		/// </summary>
		/// <value>
		/// The title.
		/// </value>
		public string Title
		{
			// Until a title is set, or after null is set, the fixed default text is returned.
			get { return title ?? "Business Rule Exception"; }
			set { title = value; }
		}

        private string richName;        
        public string RichName
        {
            // Without a rich name this falls back to Message, so the [BusinessRule] prefix is
            // included.
            get { return richName ?? Message; }
            set { richName = value; }
        }
        
        private string richDescription;
        public string RichDescription
        {
            get { return richDescription;  }
            set { richDescription = value; }
        }

        private string platformEntityTypeName;
        public string PlatformEntityTypeName{
            get { return platformEntityTypeName; }
            set { platformEntityTypeName = value; }
        }

        private string platformEntityId;
        public string PlatformEntityId{
            get { return platformEntityId; }
            set { platformEntityId = value; }
        }        
	}

    public class AssignmentNotAssignedToUserException : BusinessRuleException
    {
        public AssignmentNotAssignedToUserException(string reason) : base(reason)
        {
        }

        public AssignmentNotAssignedToUserException(string reason, Exception innerException) : base(reason, innerException)
        {
        }
    }
}
