/*
 * Carries the details of one incoming HTTP request as a data contract: client host name and
 * address, raw URL, whether it was a POST, query-string and header pairs, and the payload text.
 * Every field is serialized through its public property. ToString flattens these into a single
 * line, reporting only the payload's length, not its content.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;
using System.Text;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class HttpPostData
    {
        private string userHostName;        
        private string userHostAddress;
        private bool wasPost;
        private DataPair[] queryString;
        private string payloadData;
        private string rawURL;
        private DataPair[] requestHeaders;

        [DataMember]
        public string UserHostName
        {
            get { return userHostName; }
            set { userHostName = value; }
        }
        
        [DataMember]
        public string UserHostAddress
        {
            get { return userHostAddress; }
            set { userHostAddress = value; }
        }

        [DataMember]
        public string RawUrl
        {
            get { return rawURL; }
            set { rawURL = value; }
        }

        [DataMember]
        public bool WasPost
        {
            get { return wasPost; }
            set { wasPost = value; }
        }

        [DataMember]
        public DataPair[] QueryString
        {
            get { return queryString; }
            set { queryString = value; }
        }

        [DataMember]
        [LongTextPropertyEditor()]
        public string PayloadData
        {
            get { return payloadData; }
            set { payloadData = value; }
        }

        [DataMember]
        public DataPair[] RequestHeaders
        {
            get { return requestHeaders; }
            set { requestHeaders = value; }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("User HostName: {0} ", UserHostName);
            builder.AppendFormat("User HostAddress: {0} ", UserHostAddress);
            builder.AppendFormat("Raw URL: {0} ", RawUrl);
            // PayloadData?.Length yields null when there is no payload, and AppendFormat renders a
            // null argument as empty text, so in that case nothing follows the label.
            builder.AppendFormat("Payload Data Length: {0}", PayloadData?.Length);
            // Header pairs are written only when there are between 1 and 249 of them; a null,
            // empty or 250-plus array is left out entirely, so a request with 300 headers shows no
            // header section at all.
            if (RequestHeaders != null && RequestHeaders.Length > 0 && RequestHeaders.Length < 250)
            {
                builder.Append("Request Headers:");
                foreach (DataPair keyValue in RequestHeaders)
                {
                    builder.AppendFormat("{0} : {1} ", keyValue.Name, keyValue.OutputValue);
                }
            }

            // Query pairs use the same bounds as the headers, so only 1 to 249 of them are listed.
            if (QueryString != null && QueryString.Length > 0 && QueryString.Length < 250)
            {
                builder.Append("Query String:");
                foreach (DataPair keyValue in QueryString)
                {
                    builder.AppendFormat("{0} : {1} ", keyValue.Name, keyValue.OutputValue);
                }
            }
            return builder.ToString();
        }
    }
}
