/*
 * Holds the editable form of an access pattern step: a step name plus a set of fields chosen from
 * one named data type. The CheckboxListEditor on Fields takes its choices from MembersToSelect,
 * which lists only the simple, non-list properties of that type. GetValidationIssues rejects any
 * step name that StripInvalidCharactersFromVariableName would change.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using System.Collections.Generic;
using System.Runtime.Serialization;



namespace TorveNor.Design.EntityActions
{
    [ValidationRules]
    [DataContract]
    public class AccessPatternEditObject : IValidationSource
    {
        private readonly string entityFolderId;
        private readonly string dataTypeName;

        private readonly string id;

        /// <summary>
        /// Constructor for a new step inside a folder. The id, step name and fields stay unset
        /// here.
        /// </summary>
        public AccessPatternEditObject(string dataTypeName, string entityFolderId)
        {
            this.dataTypeName = dataTypeName;
            this.entityFolderId = entityFolderId;
        }

        /// <summary>
        /// Constructor for an existing step. It does not take a folder, so EntityFolderId stays
        /// null on objects built this way.
        /// </summary>
        public AccessPatternEditObject(string id, string dataTypeName, string accessStepName, string[] fields)
        {
            this.dataTypeName = dataTypeName;
            this.AccessStepName = accessStepName;
            this.Fields = fields;
            this.id = id;
        }

        [PropertyClassification("Access Step Name", 0)]
        [RequiredProperty("Access Step Name Must Be Specified")]
        [DataMember]
        public string AccessStepName { get; set; }

        [PropertyClassification("Select Fields", 1)]
        [CheckboxListEditor("MembersToSelect")]
        [DataMember]
        public string[] Fields { get; set; }

        [PropertyHidden]
        public string EntityFolderId
        {
            get
            {
                return entityFolderId;
            }
        }

        [PropertyHidden]
        public string DataTypeName
        {
            get
            { return dataTypeName; }
        }

        [PropertyHidden]
        public string ID
        {
            get
            {
                return id;
            }
        }

        [PropertyHidden]
        private string[] MembersToSelect
        {
            get
            {
                // The "as" cast yields null when the name is unknown or is not a
                // DefinedDataStructure. The method then returns an empty array, so the editor
                // offers no fields.
                var type = DataStructureService.GetDataStructureByName(dataTypeName) as DefinedDataStructure;
                List<string> members = new List<string>();
                if (type != null)
                {
                    foreach (var item in type.Properties)
                    {
                        // Keeps only single-valued simple properties. A property related to a
                        // simple type but marked IsList is left out, as is any property pointing
                        // to another structure.
                        if (DefinedDataStructure.IsSimpleType(item.Advanced.RelatedToDataType) && !item.Advanced.IsList)
                        {
                            members.Add(item.RelationshipName);
                        }
                    }
                }
                return members.ToArray();
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // The name counts as valid only if the strip leaves it unchanged. For example, if the
            // utility removes '.', then "Step.One" becomes "StepOne", the two differ, and a fatal
            // issue is raised on AccessStepName.
            if (StringUtils.StripInvalidCharactersFromVariableName(AccessStepName) != AccessStepName)
            {
                issues.Add(new ValidationIssue(this, "The access pattern name cannot contain special characters like '.' or ','", "", BreakLevel.Fatal, nameof(this.AccessStepName)));
            }

            return issues.ToArray();
        }
    }
}
