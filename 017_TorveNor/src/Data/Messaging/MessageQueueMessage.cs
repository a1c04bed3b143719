/*
 * Holds one queued message: an id, a sequence number, a payload as bytes or text, timestamps, the
 * queue name, a source, five free attribute strings and a lease id. The fields carry WritableValue
 * for the configuration storage writer, while the public properties carry DataMember for data
 * contract serialization, so both see the same values through different members. The id-based
 * constructors stamp the creation time, and the copy constructors clone every field from another
 * message and then replace one payload form.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Data.Messaging
{
    [Writable]
    [DataContract]
    public class MessageQueueMessage
    {
        [WritableValue]
        string id;
        [WritableValue]
        long sequence;
        [WritableValue]
        byte[] payload;
        [WritableValue]
        string stringPayload;
        [WritableValue]
        DateTime messageDateTime;
        /// <summary>
        /// Nullable, so a message can exist without any expiration value; the id-based constructors
        /// leave it null.
        /// </summary>
        [WritableValue]
        DateTime? expirationDateTime;
        [WritableValue]
        string messageQueueName;
        [WritableValue]
        string messageSource;
        [WritableValue]
        string attribute1;
        [WritableValue]
        string attribute2;
        [WritableValue]
        string attribute3;
        [WritableValue]
        string attribute4;
        [WritableValue]
        string attribute5;
        [WritableValue]
        string leaseId;

        /// <summary>
        /// Leaves every field at its default, so MessageDateTime is DateTime.MinValue, Sequence is
        /// 0 and both payloads are null until the properties are set.
        /// </summary>
        public MessageQueueMessage()
        {

        }

        /// <summary>
        /// Copies all fields from fromMessage, which must not be null, then swaps in newPayload; a
        /// null newPayload keeps the copied bytes. The copied StringPayload is kept as well, so the
        /// result can carry both forms.
        /// </summary>
        public MessageQueueMessage(MessageQueueMessage fromMessage, byte[] newPayload)
        {
            ProcessMessageCopy(fromMessage);

            if (newPayload != null)
            {
                payload = newPayload;
            }
        }

        /// <summary>
        /// Same as the byte constructor but for text: a null newPayload keeps the source's
        /// StringPayload, and the source's byte Payload is retained unchanged.
        /// </summary>
        public MessageQueueMessage(MessageQueueMessage fromMessage, string newPayload)
        {
            ProcessMessageCopy(fromMessage);

            if (newPayload != null)
            {
                stringPayload = newPayload;
            }
        }

        /// <summary>
        /// Field-by-field shallow copy: the payload array is assigned by reference, so the copy and
        /// the source share one byte[] and a change to its contents shows in both.
        /// </summary>
        private void ProcessMessageCopy(MessageQueueMessage fromMessage)
        {
            this.id = fromMessage.id;
            this.sequence = fromMessage.sequence;
            this.payload = fromMessage.payload;
            this.stringPayload = fromMessage.stringPayload;
            this.messageDateTime = fromMessage.messageDateTime;
            this.expirationDateTime = fromMessage.expirationDateTime;
            this.messageQueueName = fromMessage.messageQueueName;
            this.messageSource = fromMessage.messageSource;
            this.attribute1 = fromMessage.attribute1;
            this.attribute2 = fromMessage.attribute2;
            this.attribute3 = fromMessage.attribute3;
            this.attribute4 = fromMessage.attribute4;
            this.attribute5 = fromMessage.Attribute5;
            this.leaseId = fromMessage.leaseId;
        }

        /// <summary>
        /// Only the id, the byte payload and the current time from DateUtilities.FastNow are set;
        /// sequence, expiration, queue name, source, attributes and lease id stay at their
        /// defaults.
        /// </summary>
        public MessageQueueMessage(string id, byte[] payload)
        {
            this.id = id;
            this.payload = payload;
            this.messageDateTime = DateUtilities.FastNow();
        }

        public MessageQueueMessage(string id, string payload)
        {
            this.id = id;
            this.stringPayload = payload;
            this.messageDateTime = DateUtilities.FastNow();
        }

        /// <summary>
        /// The queue name is the only extra field; id, payload and timestamp come from the chained
        /// constructor, which runs first.
        /// </summary>
        public MessageQueueMessage(string id, string messageQueueName, byte[] payload)
            : this(id, payload)
        {
            this.messageQueueName = messageQueueName;
        }

        public MessageQueueMessage(string id, string messageQueueName, string payload)
            : this(id, payload)
        {
            this.messageQueueName = messageQueueName;
        }

        [DataMember]
        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        [DataMember]
        public long Sequence
        {
            get
            {
                return this.sequence;
            }
            set
            {
                this.sequence = value;
            }
        }

        [DataMember]
        public byte[] Payload
        {
            get
            {
                return this.payload;
            }
            set
            {
                this.payload = value;
            }
        }

        [DataMember]
        public DateTime MessageDateTime
        {
            get
            {
                return this.messageDateTime;
            }
            set
            {
                this.messageDateTime = value;
            }
        }

        [DataMember]
        public DateTime? ExpirationDateTime
        {
            get
            {
                return this.expirationDateTime;
            }
            set
            {
                this.expirationDateTime = value;
            }
        }

        [DataMember]
        public string StringPayload
        {
            get
            {
                return this.stringPayload;
            }
            set
            {
                this.stringPayload = value;
            }
        }

        [DataMember]
        public string MessageQueueName
        {
            get { return this.messageQueueName; }
            set { this.messageQueueName = value; }
        }

        [DataMember]
        public string MessageSource
        {
            get { return this.messageSource; }
            set { this.messageSource = value; }
        }

        [DataMember]
        public string Attribute1
        {
            get { return this.attribute1; }
            set { this.attribute1 = value; }
        }

        [DataMember]
        public string Attribute2
        {
            get { return this.attribute2; }
            set { this.attribute2 = value; }
        }

        [DataMember]
        public string Attribute3
        {
            get { return this.attribute3; }
            set { this.attribute3 = value; }
        }

        [DataMember]
        public string Attribute4
        {
            get { return this.attribute4; }
            set { this.attribute4 = value; }
        }

        [DataMember]
        public string Attribute5
        {
            get { return this.attribute5; }
            set { this.attribute5 = value; }
        }
        [DataMember]
        public string LeaseId
        {
            get { return this.leaseId; }
            set { this.leaseId = value; }
        }

        /// <summary>
        /// Returns the message itself; it is virtual, so a derived message type can override it to
        /// hand back a transformed or different instance.
        /// </summary>
        public virtual MessageQueueMessage ProcessMessage()
        {
            return this;
        }
    }
}
