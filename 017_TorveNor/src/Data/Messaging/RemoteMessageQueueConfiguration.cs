using System;
using System.Security.Cryptography.X509Certificates;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;

namespace TorveNor.Data.Messaging
{
    [ORMEntity()]
    public class RemoteMessageQueueConfiguration : BaseMessageQueueConfiguration 
    {
        /// <summary>
        /// Several URLs can be stored; the array is persisted through a string array converter.
        /// </summary>
        [ORMField(typeof(StringArrayFieldConverter))]
        string[] url = null;

        [ORMField()]
        RemoteTransportType remoteType;

        [ORMField()]
        bool batchPosts;

        /// <summary>
        /// Stored but not exposed as a property.
        /// </summary>
        [ORMField()]
        int retryTimes;

        /// <summary>
        /// Defaults to 100 ms, used as the batch interval when BatchPosts is on; a loaded record
        /// overrides it.
        /// </summary>
        [ORMField()]
        private int batchPostTimeSpanInMilliseconds = 100;

        /// <summary>
        /// The URL at which you should access this message queue
        /// </summary>
        [PropertyClassification(0, "Url", new string[] { "Remote Setup" })]
        public string[] Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// The type of transport to use, if it comes up on this queue.
        /// </summary>
        [PropertyClassification(1, "Remote Type", new string[] { "Remote Setup" })]
        public RemoteTransportType RemoteType
        {
            get { return remoteType; }
            set { remoteType = value; }
        }

        /// <summary>
        /// Batches posts to the remote queue.
        /// </summary>
        [PropertyClassification(2, "Batch Posts", new string[] { "Remote Setup" })]
        public bool BatchPosts
        {
            get { return batchPosts; }
            set { batchPosts = value; }
        }

        [PropertyClassification(3, "Batch Post Time (Milliseconds)", new string[] { "Remote Setup" })]
        public int BatchPostTimeSpanInMilliseconds
        {
            get { return batchPostTimeSpanInMilliseconds; }
            set { batchPostTimeSpanInMilliseconds = value; }
        }

    }
}
