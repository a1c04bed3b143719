/*
 * Defines a business-rule exception whose message always begins with a fixed marker, so the text
 * alone shows the kind of failure, plus optional display details. Title and RichName return
 * fallbacks when nothing has been set, while the description, entity type name and entity id stay
 * null until a caller fills them in. The subclass adds no data, so handlers can tell it apart only
 * by its type.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor
{
    [Serializable]
    public class BusinessRuleException : Exception
    {
        /* All messages in this exception need to start with the following text */
        protected const string BUSINESS_RULE = "[BusinessRule]";
        private string title;
        private string richName;
        private string richDescription;
        private string platformEntityTypeName;
        private string platformEntityId;

        public BusinessRuleException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// The reason "Out of stock" becomes the message "[BusinessRule] Out of stock"; the
        /// inner-exception overload below builds the same text.
        /// </summary>
        public BusinessRuleException(string reason) : base(BUSINESS_RULE + " " + reason)
        {
        }

        public BusinessRuleException(string reason, Exception innerException) : base(BUSINESS_RULE + " " + reason, innerException)
        {
        }

        public string Title
        {
            get
            {
                // Unset or set to null, the title reads as the generic default text instead of
                // null.
                return title ?? "Business Rule Exception";
            }
            set
            {
                title = value;
            }
        }

        public string RichName
        {
            get
            {
                // Falls back to Message, which still includes the "[BusinessRule] " marker, so the
                // fallback is never the bare reason.
                return richName ?? Message;
            }
            set
            {
                richName = value;
            }
        }

        public string RichDescription
        {
            get
            {
                return richDescription;
            }
            set
            {
                richDescription = value;
            }
        }

        public string PlatformEntityTypeName
        {
            get
            {
                return platformEntityTypeName;
            }
            set
            {
                platformEntityTypeName = value;
            }
        }

        public string PlatformEntityId
        {
            get
            {
                return platformEntityId;
            }
            set
            {
                platformEntityId = value;
            }
        }
    }

    /// <summary>
    /// Adds nothing to the base class, so catching BusinessRuleException also catches this type,
    /// and its message gets the same marker.
    /// </summary>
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
