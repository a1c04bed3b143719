/*
 * One page of group members. EndIndex and NextIndex come from a numbered range reply, and
 * EndOfListFound marks the final, open-ended reply.
 */
using System.Runtime.Serialization;

namespace ActiveDirectory
{
    [DataContract]
    public class ADUserResultWithRange
    {
        [DataMember]
        public bool EndOfListFound { get; set; }
        [DataMember]
        public ADUser[]Users { get; set; }
        [DataMember]
        public int EndIndex { get; set; }
        [DataMember]
        public int NextIndex { get; set; }
    }
}
