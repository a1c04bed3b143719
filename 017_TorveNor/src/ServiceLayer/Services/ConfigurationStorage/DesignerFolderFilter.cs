/*
 * Data-contract types used to filter a designer folder. DesignerFolderFilter holds the search
 * text, element types and tags a caller selects. DesignerFolderFilterAbilities describes what a
 * set of items can be filtered on, counting items per element type and gathering their distinct
 * tags.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.Utilities.Data;

    [DataContract]
    public class DesignerFolderFilter
    {
        [DataMember]
        public string SearchText { get; set; }

        [DataMember]
        public string[] ElementTypes { get; set; }

        [DataMember]
        public string[] Tags { get; set; }
    }

    [DataContract]
    public class DesignerFolderFilterAbilities
    {
        [DataMember]
        public DataPair[] TypeAndNumberPairs { get; set; }

        [DataMember]
        public string[] Tags { get; set; }

        /// <summary>
        /// Example: one item with ElementType ["A","B"] and another with ["A"] give A→2 and B→1;
        /// items whose ElementType or Tags are null add nothing. Tags keep the order in which they
        /// are first seen.
        /// </summary>
        internal static DesignerFolderFilterAbilities Build(DesignerFolderItem[] items)
        {
            var typePairs = new Dictionary<string, object>();
            var tags = new List<string>();
            foreach (var item in items)
            {
                foreach (var itemType in item.ElementType ?? new string[0])
                {
                    if (!typePairs.ContainsKey(itemType))
                    {
                        // Counts are stored as boxed ints in an object dictionary, so each
                        // increment must cast back to int first.
                        typePairs[itemType] = 1;
                    }
                    else
                    {
                        int count = (int)typePairs[itemType];
                        typePairs[itemType] = ++count;
                    }
                }

                foreach (var tag in item.Tags ?? new string[0])
                {
                    if (!tags.Contains(tag))
                    {
                        tags.Add(tag);
                    }
                }
            }
            return new DesignerFolderFilterAbilities
            {
                TypeAndNumberPairs = typePairs.ToDataPairArray(),
                Tags = tags.ToArray()
            };
        }
    }
}
