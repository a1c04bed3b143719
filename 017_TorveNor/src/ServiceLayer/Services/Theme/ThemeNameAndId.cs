using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Theme
{
    /// <summary>
    /// A theme as the theme lists show it: its name and id, and when it was last changed.
    /// </summary>
    [DataContract]
    public class ThemeNameAndId
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public DateTime LastModifiedOn { get; set; }
    }
}
