/*
 * Holds one named subset in a rule set's tree: its id and name, the elements it runs, nested child
 * subsets, a folder order, an inclusion rule and a data augmentation flow. Each list lives in a
 * private List that code edits in place through ElementsToRun and Children. Serialization instead
 * goes through array properties that copy the lists out and rebuild them when set.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;

namespace Decisions.FlowSets
{
    [Writable]
    [DataContract]
    public class RuleSetSubsetData
    {
        private string subsetId;
        private string name;
        private List<RuleSetSubsetData> children = new List<RuleSetSubsetData>();
        private List<RuleSetElementToRun> elementsToRun = new List<RuleSetElementToRun>();

        public RuleSetSubsetData(string subsetId, string name)
        {
            this.subsetId = subsetId;
            this.name = name;
        }

        internal List<RuleSetElementToRun> ElementsToRun
        {
            get => elementsToRun; 
        }
        [WritableValue]
        [DataMember]
        public RuleSetElementToRun[] ElementToRunData
        {
            get => this.elementsToRun?.ToArray();
            // A null value becomes an empty list. The incoming array is copied, so later changes
            // to that array don't reach this object.
            set => this.elementsToRun = new List<RuleSetElementToRun>(value ?? new RuleSetElementToRun[0]);
        }

        [WritableValue]
        [DataMember]
        public string SubsetId
        {
            get => this.subsetId;
            set => this.subsetId = value;
        }

        [WritableValue]
        [DataMember]
        public string Name
        {
            get => name;
            set => this.name = value;
        }

        /// <summary>
        /// Returns the live list, so anything added here is included the next time ChildrenData is
        /// read.
        /// </summary>
        public List<RuleSetSubsetData> Children
        {
            get => this.children;
        }

        [WritableValue]
        [DataMember]
        public RuleSetSubsetData[] ChildrenData
        {
            // Each read builds a new array snapshot. Because children are of this same type,
            // serializing recurses through the whole subtree.
            get => this.children?.ToArray();
            set => this.children = new List<RuleSetSubsetData>(value ?? new RuleSetSubsetData[0]);
        }

        [WritableValue]
        [DataMember]
        public int FolderOrder { get; set; }
        
        [WritableValue]
        [DataMember]
        public string InclusionRule { get; set; }
        
        [WritableValue]
        [DataMember]
        public string DataAugmentationFlow { get; set; }  
    }
}
