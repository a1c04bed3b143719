/*
 * Holds the form input for creating an association type and, optionally, its inverse. It carries
 * the role name, the from and to type and extension names with their subclass flags, and the
 * bidirectional and self-related choices. AssociationTypesFolder.SaveAssociationType reads this
 * object to build the AssociationType rows. Before that, GetValidationIssues checks through
 * AssociationService that neither the forward mapping nor, when one will be created, the inverse
 * mapping is already registered.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Association
{
    [DataContract]
    [ValidationRules]
    [CategoryClassification(0, new[] {"Primary Association Type", "Role"})]
    [CategoryClassification(1, new[] {"Primary Association Type", "From"})]
    [CategoryClassification(2, new[] {"Primary Association Type", "To"})]
    [CategoryClassification(3, new[] { "Inverse Association Type" })]
    public class AssociationTypeParams : IValidationSource
    {
        private string roleName;
        // When set, the type is its own inverse and no separate inverse type or inverse role name
        // is needed.
        private bool selfRelated;
        private string fromTypeName;
        private string fromExtensionTypeName;
        private string toTypeName;
        private string toExtensionTypeName;
        private string inverseRoleName;
        // Defaults to false, so unless it is turned on only the primary type is created and the
        // inverse checks in GetValidationIssues are skipped.
        private bool isbidirectional = false;
        private bool lookForExtensionSub;
        private bool lookForTypeSub;
        private bool lookFromExtensionSub;
        private bool lookFromTypeSub;

        
        [PropertyClassification(new [] { "Primary Association Type", "Role" }, "Name", 0)]
        [RequiredProperty("RoleName is Required Field")]
        public string RoleName
        {
            get
            {
                return roleName;
            }
            set
            {
                roleName = value;
            }
        }

        [PropertyClassification(new [] { "Primary Association Type", "From" }, "From Type Name", 1)]
        [TypeListEditor()]
        [RequiredProperty("From Type Name is required")]
        public string FromTypeName
        {
            get { return fromTypeName; }
            set { fromTypeName = value; }
        }

        [PropertyHiddenByValue("FromTypeName", null, true)]
        [PropertyClassification(new [] { "Primary Association Type", "From" }, "Look For SubClasses", 2)]
        public bool LookFromTypeSubclasses
        {
            get { return lookFromTypeSub; }
            set { lookFromTypeSub = value; }
        }

        // Optional; when left empty, the resulting type matches the from type without an
        // extension.
        [PropertyClassification(new [] { "Primary Association Type", "From" }, "From Extension Type Name", 3)]
        [TypeListEditor(typeof(AbstractEntityExtensionData))]
        public string FromExtensionTypeName
        {
            get { return fromExtensionTypeName; }
            set { fromExtensionTypeName = value; }
        }

        [PropertyHiddenByValue("FromExtensionTypeName", null, true)]
        [PropertyClassification(new [] { "Primary Association Type", "From" }, "Look For SubClasses", 4)]
        public bool LookFromExtensionSubclasses
        {
            get { return lookFromExtensionSub; }
            set { lookFromExtensionSub = value; }
        }

        [PropertyClassification(new [] { "Primary Association Type", "To" }, "To Type Name", 1)]
        [TypeListEditor()]
        [RequiredProperty("To Type Name is required")]
        public string ToTypeName
        {
            get { return toTypeName; }
            set { toTypeName = value; }
        }

        [PropertyHiddenByValue("ToTypeName", null, true)]
        [PropertyClassification(new [] { "Primary Association Type", "To" }, "Look For SubClasses", 2)]
        public bool LookForTypeSubclasses
        {
            get { return lookForTypeSub; }
            set { lookForTypeSub = value; }
        }

        [PropertyClassification(new [] { "Primary Association Type", "To" }, "To Extension Type Name", 3)]
        [TypeListEditor(typeof(AbstractEntityExtensionData))]
        public string ToExtensionTypeName
        {
            get { return toExtensionTypeName; }
            set { toExtensionTypeName = value; }
        }

        [PropertyHiddenByValue("ToExtensionTypeName", null, true)]
        [PropertyClassification(new [] { "Primary Association Type", "To" }, "Look For SubClasses", 4)]
        public bool LookForExtensionSubclasses
        {
            get { return lookForExtensionSub; }
            set { lookForExtensionSub = value; }
        }

        // Turning this on asks for a second type with from and to swapped, unless SelfRelated is
        // also set.
        [PropertyClassification(new [] { "Inverse Association Type" }, "Is Bidirectional", 0)]
        public bool IsBidirectional
        {
            get { return isbidirectional; }
            set { isbidirectional = value; }
        }

        [PropertyHiddenByValue("IsBidirectional", true, false)]
        [PropertyClassification(new [] { "Inverse Association Type" }, "Self Related", 1)]
        public bool SelfRelated
        {
            get { return selfRelated; }
            set { selfRelated = value; }
        }

        // The InverseRoleName becomes the RoleName of the inverse type built by
        // SaveAssociationType.
        [PropertyHiddenByValue("IsBidirectional", true, false)]
        [PropertyClassification(new [] { "Inverse Association Type" }, "Inverse Role Name", 2)]
        [PropertyHiddenByValue("SelfRelated", true, true)]
        public string InverseRoleName
        {
            get { return inverseRoleName; }
            set { inverseRoleName = value; }
        }

        // Every problem is reported as Fatal; an empty array means the parameters pass validation.
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Looks up the exact from type, from extension, to type and to extension combination,
            // so a mapping with the same types but a different role name still counts as a
            // duplicate.
            if (AssociationService.Exists(FromTypeName, FromExtensionTypeName, ToTypeName, ToExtensionTypeName))
            {
                // A null property name here, unlike the inverse role check below, ties the issue
                // to the whole object rather than to one field.
                issues.Add(new ValidationIssue(this, "The association type exists already", null, BreakLevel.Fatal, null)); 
            }

            // The inverse checks run only when a separate inverse type will be created, which
            // matches the branch in SaveAssociationType that builds one.
            if (!SelfRelated && IsBidirectional)
            {
                if (string.IsNullOrEmpty(inverseRoleName))
                {   
                    issues.Add(new ValidationIssue(this, "The role name has to be specified for inverse association type", null, BreakLevel.Fatal, "InverseRoleName"));
                }

                // The arguments are swapped so that the lookup is for the reverse mapping that the
                // inverse type would register.
                if (AssociationService.Exists(ToTypeName, ToExtensionTypeName, FromTypeName, FromExtensionTypeName))
                {
                    issues.Add(new ValidationIssue(this, "The inverse association type exists already", null, BreakLevel.Fatal, null)); 
                }
            }

            return issues.ToArray();
        }
    }
}
