using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Image;
using System.Xml.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Form;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Service.Debug;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This class contains all of the data required to add the item to the flow toolbox
    /// </summary>
    [DataContract]
    public sealed class FlowStepToolboxInformation
    {
        /// <summary>
        /// The tooltip to display for the item in the toobox
        /// </summary>
        [DataMember]
        public string Label { get; set; }
        /// <summary>
        /// The URI for the icon that is associated with this toolbox item
        /// </summary>
        [DataMember]
        public string IconURI { get; set; }
        /// <summary>
        /// The node to place the item in within the toolbox
        /// </summary>
        [DataMember]
        public string[] StepNode { get; set; }
        /// <summary>
        /// The ID of the entity that will be used to create this item.  This is required when the tooltip opens up
        /// the editor for the providerData.  This should be the GenericType ID, so is of the format FlowStepConfig:ENTITY_NAME
        /// or DecisionConfig:ENTITY_NAME
        /// </summary>
        [DataMember]
        public string StepId { get; set; }
        /// <summary>
        /// Any additional data that could go along with this item (currently used for the macros
        /// </summary>
        [DataMember]
        public StepCreationInfo AdditionalData { get; set; }
        /// <summary>
        /// A flag to indicate whether or not this item can be cloned and added to the favorites folder
        /// </summary>
        [DataMember]
        public bool CanBeFavorite { get; set; }
        /// <summary>
        /// A flag to indicate whether or not this item IS a favorite
        /// </summary>
        [DataMember]
        public bool IsFavorite { get; set; }

        [DataMember]
        public FlowStepToolboxItemType ItemType { get; set; }

        [DataMember]
        public TorveNor.Design.Properties.HelpData Help { get; set; }

        /// <summary>
        /// Extra color data for the icon. This will override an extra color embedded in the image (see SVG for DecisionsIcons)
        /// </summary>
        [DataMember]
        public NorbeTix.UI.Utilities.DesignerColor Color { get; set; }


        /// <summary>
        /// To avoid expensive ToolBox rendering we can create custom embedded icons for tooltip items.
        /// When this field is set, and IconURI is not, media passes image to client side instead of IconURL reference
        /// </summary>
        [DataMember]
        public ImageInfo Image { get; set; }

        /// <summary>
        /// Constructor for the object with prepoulated data
        /// </summary>
        /// <param name="label">The tooltip to dsiplay</param>
        /// <param name="stepNode">The node to create this item in</param>
        /// <param name="stepId">The ID for the entity that will be used to create the step</param>
        public FlowStepToolboxInformation(string label, string[] stepNode, string stepId): this(label, stepNode, stepId, FlowStepToolboxItemType.Step)
        {
        }

        /// <summary>
        /// Every item starts with no icon, no additional data and no favorite flags; callers set
        /// these afterwards.
        /// </summary>
        public FlowStepToolboxInformation(string label, string[] stepNode, string stepId, FlowStepToolboxItemType typeOfItem)
        {
            Label = label;
            // An empty icon URI together with Image set makes the embedded image get used.
            IconURI = String.Empty;
            StepNode = stepNode;
            StepId = stepId;
            AdditionalData = null;
            CanBeFavorite = false;
            IsFavorite = false;
            ItemType = typeOfItem;
            // Every item gets the same placeholder help text until a caller replaces it.
            Help = new Design.Properties.HelpData("Title Data", "testing a reasonable hint with a reasonable amount of data", "http://www.vendor.example", "help");
        }
    }

    /// <summary>
    /// Marks a text property to be edited with the merge text editor; formatting is allowed unless
    /// turned off.
    /// </summary>
    public sealed class FlowTextMergeEditorAttribute : PropertyEditorDataProviderAttribute
    {
        #region Public Interface

        public bool AllowFormatting { get; private set; }

        /// <summary>
        /// Indicates that a text editor will be used when editing a text property.
        /// </summary>
        public FlowTextMergeEditorAttribute()
            : base("Silverdark.Designers.Common.Mapping.MergeTextEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "MergeTextEditor")
        {
            this.AllowFormatting = true;
        }


        public FlowTextMergeEditorAttribute(bool allowFormatting)
            : this()
        {
            this.AllowFormatting = allowFormatting;
        }


        /// <summary>
        /// Gets the data used to configure the editor.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(
            Object target,
            MemberInformation member)
        {
            var result = new Dictionary<string, object>();

            // The key name has to match what the client editor reads.
            result["allowFormatting"] = this.AllowFormatting;

            return result;
        }
        #endregion
    }

}
