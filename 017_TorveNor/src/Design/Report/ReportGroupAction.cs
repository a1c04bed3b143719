/*
 * Describes a report group action in one of two settings shapes: SpecifiedGroupAction names the
 * action by category, subcategory, name and display name, while FlowGroupAction points to a chosen
 * flow plus a display name and a ShowUI flag. Each public property wraps a private field marked
 * WritableValue and also carries DataMember, so the Writable machinery reads the fields while
 * data-contract serialization reads the properties. PropertyClassification places every property
 * under "Action Setup" with an order index.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace TorveNor.Design.Report
{
    [Writable]
    [ValidationRules]
    [DataContract]
    public class SpecifiedGroupAction
    {
        [WritableValue]
        private string category;

        /// <summary>
        /// The integer after the category is the display order within "Action Setup": Category 0,
        /// SubCategory 1, Name 2, GroupActionName 3.
        /// </summary>
        [PropertyClassification(new string[] { "Action Setup" }, 0)]
        [DataMember]
        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        [WritableValue]
        private string subcategory;

        [PropertyClassification(new string[] { "Action Setup" }, 1)]
        [DataMember]
        public string SubCategory
        {
            get { return subcategory; }
            set { subcategory = value; }
        }

        [WritableValue]
        private string name;

        /// <summary>
        /// EmptyStringRule is attached only to Name and GroupActionName, so Category and
        /// SubCategory carry no such rule.
        /// </summary>
        [EmptyStringRule]
        [PropertyClassification(new string[] { "Action Setup" }, 2)]
        [DataMember]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [WritableValue]
        private string groupActionName;

        [EmptyStringRule]
        [PropertyClassification(new string[] { "Action Setup" }, 3)]
        [DataMember]
        public string GroupActionName
        {
            get { return groupActionName; }
            set { groupActionName = value; }
        }

        public override string ToString()
        {
            // Falls back from GroupActionName to Name to the type name; for example,
            // GroupActionName null and Name "Export" show "Export". An empty string is not null,
            // so it is returned as is.
            return GroupActionName ?? Name ?? base.ToString();
        }
    }
    
    [Writable]
    [ValidationRules]
    public class FlowGroupAction
    {
        [WritableValue]
        private string groupActionFlow;

        /// <summary>
        /// The picker editor offers Flow registrations and is given ReportGroupActionFlowBehavior
        /// and PickerActions.All; the choice is kept as a string.
        /// </summary>
        [PropertyClassification(new string[] { "Action Setup" }, 0)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(ReportGroupActionFlowBehavior), PickerActions.All)]
        [DataMember]
        public string GroupActionFlow
        {
            get { return groupActionFlow; }
            set { groupActionFlow = value; }
        }

        [WritableValue]
        private string groupActionName;
        
        [EmptyStringRule]
        [PropertyClassification(new string[] { "Action Setup" }, 1)]
        [DataMember]
        public string GroupActionName
        {
            get { return groupActionName; }
            set { groupActionName = value; }
        }

        [WritableValue]
        private bool showUI;
        
        [DataMember]
        [PropertyClassification(new string[] { "Action Setup" }, 2)]
        public bool ShowUI 
        { 
            get { return showUI; }
            set { showUI = value; }
        }

        public override string ToString()
        {
            // Unlike SpecifiedGroupAction there is no Name fallback, so a null GroupActionName
            // shows the type name.
            return GroupActionName ?? base.ToString();
        }
    }
}
