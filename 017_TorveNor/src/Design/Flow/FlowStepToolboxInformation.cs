/*
 * Describes one entry of the flow designer's step toolbox: label, icon, node path array, step id,
 * creation data, favorite state, item kind, color, image and help, all serialized as a data
 * contract. Favorite state lives in FavoriteType, and IsFavorite is derived from it.
 */
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public sealed class FlowStepToolboxInformation
    {
        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string IconURI { get; set; }

        [DataMember]
        public string[] StepNode { get; set; }

        [DataMember]
        public string StepId { get; set; }

        [DataMember]
        public StepCreationInfo AdditionalData { get; set; }

        [DataMember]
        public bool CanBeFavorite { get; set; } = false;

        [DataMember]
        public FavoriteType FavoriteType { get; set; } = FavoriteType.None;

        /// <summary>
        /// True for any FavoriteType other than None. The empty setter lets the member be
        /// serialized while dropping any incoming value, so IsFavorite always follows FavoriteType.
        /// </summary>
        [DataMember]
        public bool IsFavorite
        {
            get
            {
                return FavoriteType != FavoriteType.None;
            }
            // Setter needed for Client/Server compatibility
            private set { }
        }

        [DataMember]
        public bool ShowHelpLayer { get; set; } = true;

        [DataMember]
        public FlowStepToolboxItemType ItemType { get; set; }

        [DataMember]
        public DesignerColor Color { get; set; }

        [DataMember]
        public ImageInfo Image { get; set; }

        /// <summary>
        /// This constructor is for FlowStep which implicity sets ItemType property to FlowStepToolboxItemType.Step
        /// </summary>
        /// <param name="label"></param>
        /// <param name="stepNode"></param>
        /// <param name="stepId"></param>
        public FlowStepToolboxInformation(string label, string[] stepNode, string stepId)
            : this(label, stepNode, stepId, FlowStepToolboxItemType.Step)
        {
        }

        /// <summary>
        /// Sets IconURI to empty, AdditionalData to null and CanBeFavorite to false. FavoriteType
        /// stays None and ShowHelpLayer stays true from their initializers, while Color, Image and
        /// Help stay null until they are set.
        /// </summary>
        public FlowStepToolboxInformation(string label, string[] stepNode, string stepId, FlowStepToolboxItemType typeOfItem)
        {
            Label = label;
            IconURI = string.Empty;
            StepNode = stepNode;
            StepId = stepId;
            AdditionalData = null;
            this.CanBeFavorite = false;
            ItemType = typeOfItem;
        }

        [DataMember]
        public TorveNor.Design.Properties.HelpData Help { get; set; }
    }
}
