/*
 * One chunk of a group's member list plus where the next chunk starts; EndOfListFound is set when
 * the server has returned the last range.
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
        public ADUser[] Users { get; set; }

        [DataMember]
        public int EndIndex { get; set; }
        [DataMember]
        public int NextIndex { get; set; }
    }
}
