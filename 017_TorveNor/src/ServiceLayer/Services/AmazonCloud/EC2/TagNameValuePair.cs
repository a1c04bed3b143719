using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.AmazonCloud.EC2
{
    /// <summary>
    /// A tag to put on EC2 instances: its key and value.
    /// </summary>
    [DataContract]
    public class TagNameValuePair
    {
        public TagNameValuePair()
        {
        }

        public TagNameValuePair(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
