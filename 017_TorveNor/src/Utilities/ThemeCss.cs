/*
 * Serializable result carrying rendered CSS text and the background start and stop colors, with
 * all three properties marked as data members.
 */
using System.Runtime.Serialization;

namespace TorveNor.Utilities
{
    [DataContract]
    public class ThemeCss
    {
        [DataMember]
        public string Css
        {
            get;
            set;
        }

        [DataMember]
        public string StartColor
        {
            get;
            set;
        }

        [DataMember]
        public string StopColor
        {
            get;
            set;
        }
    }
}
