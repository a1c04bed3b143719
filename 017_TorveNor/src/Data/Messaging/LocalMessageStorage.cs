/*
 * Maps a queue message to and from its database row. The constructor copies a MessageQueueMessage
 * into the ORM fields, filling in an id and a time when the message lacks them. ToMessage copies
 * the row back and adds the inherited lease reference as LeaseId. The ORM attributes decide which
 * fields are stored; the lease and logical-delete columns come from the base classes.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.Data.Messaging
{
    /// <summary>
    /// A message of a database kept queue (DBLocalQueue): one row per message, found by its queue
    /// name. Handlers lease rows to take messages; a completed message is deleted logically.
    /// </summary>
    [ORMEntity()]
    public class LocalMessageStorage : BaseLeasedORMEntity
    {
        /// <summary>
        /// Primary key, taken from the message or made in the constructor.
        /// </summary>
        [ORMPrimaryKeyField]
        private string id;

        [ORMField()]
        private string messageQueueName;

        /// <summary>
        /// Copied unchanged in both directions; this class never assigns it a value of its own.
        /// </summary>
        [ORMField()]
        private long sequence;

        /// <summary>
        /// Binary payload stored through ORMBinaryFieldConverter; the text payload beside it goes
        /// through TextFieldConverter.
        /// </summary>
        [ORMField(typeof(ORMBinaryFieldConverter))]
        private byte[] payload;

        [ORMField(typeof(TextFieldConverter))]
        private string stringPayload;

        [ORMField()]
        private DateTime messageDateTime;

        /// <summary>
        /// Null when the message has no expiration.
        /// </summary>
        [ORMField()]
        private DateTime? expireDate;

        [ORMField()]
        private string messageSource;

        /// <summary>
        /// The five attribute columns are copied one to one with the message's Attribute1 to
        /// Attribute5.
        /// </summary>
        [ORMField()]
        private string attribute1;

        [ORMField()]
        private string attribute2;

        [ORMField()]
        private string attribute3;

        [ORMField()]
        private string attribute4;

        [ORMField()]
        private string attribute5;

        /// <summary>
        /// Leaves every field at its default.
        /// </summary>
        public LocalMessageStorage()
        {
        }

        /// <summary>
        /// The row of a message; a message without an id gets a new one.
        /// </summary>
        public LocalMessageStorage(MessageQueueMessage message)
        {
            // A null or empty id gets a new SequentialGuid in string form; a given id is kept, so
            // storing the same message twice targets the same key.
            this.id = string.IsNullOrEmpty(message.Id) ? SequentialGuid.NewGuid().ToString() : message.Id;
            this.messageQueueName = message.MessageQueueName;
            this.sequence = message.Sequence;
            this.payload = message.Payload;
            this.stringPayload = message.StringPayload;
            // An unset time, default(DateTime), is replaced by DateUtilities.Now().
            this.messageDateTime = message.MessageDateTime == default(DateTime) ? DateUtilities.Now() : message.MessageDateTime;
            this.expireDate = message.ExpirationDateTime;
            this.messageSource = message.MessageSource;
            this.attribute1 = message.Attribute1;
            this.attribute2 = message.Attribute2;
            this.attribute3 = message.Attribute3;
            this.attribute4 = message.Attribute4;
            this.attribute5 = message.Attribute5;
        }

        /// <summary>
        /// LeaseId carries the inherited LeaseReferenceId, which is null while no lease holds the
        /// row.
        /// </summary>
        public MessageQueueMessage ToMessage()
        {
            return new MessageQueueMessage
            {
                Id = id,
                MessageQueueName = messageQueueName,
                Sequence = sequence,
                Payload = payload,
                StringPayload = stringPayload,
                MessageDateTime = messageDateTime,
                ExpirationDateTime = expireDate,
                MessageSource = messageSource,
                Attribute1 = attribute1,
                Attribute2 = attribute2,
                Attribute3 = attribute3,
                Attribute4 = attribute4,
                Attribute5 = attribute5,
                LeaseId = LeaseReferenceId
            };
        }
    }
}
