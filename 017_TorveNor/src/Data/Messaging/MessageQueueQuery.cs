/*
 * Carries up to five string attribute values for querying messages, matching the five attribute
 * query values that QueryMessages takes. Each value is exposed as a DataMember property over a
 * private field; the parameterless constructor leaves all five null.
 */
using System.Runtime.Serialization;

namespace TorveNor.Data.Messaging
{
    [DataContract]
    public class MessageQueueQuery
    {
        private string attribute1;
        private string attribute2;
        private string attribute3;
        private string attribute4;
        private string attribute5;

        public MessageQueueQuery()
        {
        }

        /// <summary>
        /// Takes the values in attribute order; any of them may be null.
        /// </summary>
        public MessageQueueQuery(string attribute1, string attribute2, string attribute3, string attribute4,
            string attribute5)
        {
            this.attribute1 = attribute1;
            this.attribute2 = attribute2;
            this.attribute3 = attribute3;
            this.attribute4 = attribute4;
            this.attribute5 = attribute5;
        }


        [DataMember]
        public string Attribute1
        {
            get => this.attribute1;
            set => this.attribute1 = value;
        }

        [DataMember]
        public string Attribute2
        {
            get => this.attribute2;
            set => this.attribute2 = value;
        }

        [DataMember]
        public string Attribute3
        {
            get => this.attribute3;
            set => this.attribute3 = value;
        }

        [DataMember]
        public string Attribute4
        {
            get => this.attribute4;
            set => this.attribute4 = value;
        }

        [DataMember]
        public string Attribute5
        {
            get => this.attribute5;
            set => this.attribute5 = value;
        }
    }
}
