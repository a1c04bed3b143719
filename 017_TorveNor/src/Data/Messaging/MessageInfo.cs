/*
 * Holds one message together with a handler id and an expiry date, as a plain mutable value with
 * no logic.
 */
using System;

namespace TorveNor.Data.Messaging
{
	public class MessageInfo
    {
        private DateTime expireDate;
        /// <summary>
        /// Holds a single message, exposed through the Message property.
        /// </summary>
        private MessageQueueMessage messageQueue;
        private string handlerId;

        public MessageInfo(DateTime expireDate, MessageQueueMessage messageQueue, string handlerId)
        {
            this.expireDate = expireDate;
            this.messageQueue = messageQueue;
            this.handlerId = handlerId;
        }


        public DateTime ExpireDate
        {
            get { return expireDate; }
            set { expireDate = value; }
        }

        public MessageQueueMessage Message
        {
            get { return messageQueue; }
            set { messageQueue = value; }
        }

        public string HandlerId
        {
            get { return handlerId; }
            set { handlerId = value; }
        }
    }
}
