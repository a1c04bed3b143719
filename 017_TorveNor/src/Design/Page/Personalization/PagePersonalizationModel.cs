/*
 * Data contract for page personalization: the page's own data pairs, plus a Parts dictionary that
 * maps each key to the data pairs of one part.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Page.Personalization
{
    [DataContract]
    public class PagePersonalizationModel
    {
        [DataMember]
        public DataPair[] Page { get; set; }
        [DataMember]
        public Dictionary<string, DataPair[]> Parts { get; set; }
    }
}
