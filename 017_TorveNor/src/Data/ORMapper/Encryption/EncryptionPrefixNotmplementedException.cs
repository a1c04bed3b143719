/*
 * Business-rule exception type in the encryption namespace, carrying a reason and an optional
 * inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper.Encryption
{
    public class EncryptionPrefixNotmplementedException : BusinessRuleException
    {
        public EncryptionPrefixNotmplementedException(string reason) : base(reason) { }
        public EncryptionPrefixNotmplementedException(string reason, Exception innerException) : base(reason, innerException) { }
        /// <summary>
        /// Serialization constructor that passes the stored data to the base exception.
        /// </summary>
        public EncryptionPrefixNotmplementedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
