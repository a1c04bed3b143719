/*
 * Copies one SDK instance into a plain data-contract object that callers can serialize without the
 * SDK types. Create does the mapping; Name reads the server name back from the tags that start
 * requests add.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.AmazonCloud.EC2
{
    /// <summary>
    /// An EC2 instance as the EC2 service lists it: its id, addresses, state and tags.
    /// </summary>
    [DataContract]
    public class EC2RunningInstance
    {
        [DataMember]
        public string InstanceId { get; set; }

        [DataMember]
        public string ImageId { get; set; }

        [DataMember]
        public string InstanceType { get; set; }

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string PublicIP { get; set; }

        [DataMember]
        public string PublicDnsName { get; set; }

        [DataMember]
        public string PrivateIP { get; set; }

        [DataMember]
        public string KeyName { get; set; }

        /// <summary>
        /// Nullable, so an instance without a launch time stays null instead of showing a default
        /// date.
        /// </summary>
        [DataMember]
        public DateTime? LaunchTime { get; set; }

        [DataMember]
        public TagNameValuePair[] Tags { get; set; }

        /// <summary>
        /// The value of the instance's "Name" tag, the server name it was started with.
        /// </summary>
        public string Name
        {
            // Null when Tags is null or has no "Name" tag; with several, the first one wins.
            get { return Tags?.FirstOrDefault(t => t.Name == "Name")?.Value; }
        }

        internal static EC2RunningInstance Create(Amazon.EC2.Model.Instance instance)
        {
            // The SDK's InstanceType and State are classes, so their string Value is taken, with
            // null kept where either is missing.
            return new EC2RunningInstance
            {
                InstanceId = instance.InstanceId,
                ImageId = instance.ImageId,
                InstanceType = instance.InstanceType?.Value,
                State = instance.State?.Name?.Value,
                PublicIP = instance.PublicIpAddress,
                PublicDnsName = instance.PublicDnsName,
                PrivateIP = instance.PrivateIpAddress,
                KeyName = instance.KeyName,
                LaunchTime = instance.LaunchTime,
                Tags = (instance.Tags ?? new System.Collections.Generic.List<Amazon.EC2.Model.Tag>()).Select(t => new TagNameValuePair(t.Key, t.Value)).ToArray()
            };
        }
    }
}
