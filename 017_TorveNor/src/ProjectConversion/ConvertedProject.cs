using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ProjectConversion;

namespace TorveNor.ProjectConversion
{
    /// <summary>
    /// Root of an import: everything read from the source project, grouped by kind. Any array may
    /// be null.
    /// </summary>
    [DataContract]
    public class ConvertedProject
    {
        /// <summary>
        /// Name of the project
        /// </summary>
        [DataMember]
        public string ProjectName { get; set; }

        /// <summary>
        /// Description, very useful to help give details when importing something
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// The data types that are input/output of the different items in the project
        /// </summary>
        [DataMember]
        public ConvertedDatatype[] Datatypes { get; set; }

        /// <summary>
        /// The enums used in the project for various configuration items
        /// </summary>
        [DataMember]
        public ConvertedEnum[] Enums { get; set; }

        /// <summary>
        /// The flows in the project with all their configuration items and shapes/nodes.
        /// </summary>
        [DataMember]
        public ConvertedFlow[] Flows { get; set; }

        /// <summary>
        /// The forms in the project with their html code.
        /// </summary>
        [DataMember]
        public ConvertedForm[] Forms { get; set; }

        /// <summary>
        /// The if/else rules in the project
        /// </summary>
        [DataMember]
        public ConvertedRule[] StatementRules { get; set; }

        /// <summary>
        /// The matrix style rules in the project
        /// </summary>
        [DataMember]
        public ConvertedMatrixRule[] MatrixRules { get; set; }

        /// <summary>
        /// The truth table rules in the project.
        /// </summary>
        [DataMember]
        public ConvertedRule[] TruthTableRules { get; set; }

        /// <summary>
        /// The Has methods treat null and empty arrays the same, so callers need not null-check.
        /// </summary>
        public bool HasFlows()
        {
            return Flows != null && Flows.Any();
        }

        public bool HasForms()
        {
            return Forms != null && Forms.Any();
        }

        public bool HasStatementRules()
        {
            return StatementRules != null && StatementRules.Any();
        }

        public bool HasTruthTables()
        {
            return TruthTableRules != null && TruthTableRules.Any();
        }

        public bool HasMatrixRules()
        {
            return MatrixRules != null && MatrixRules.Any();
        }

        /// <summary>
        /// True when any of the three rule kinds is present.
        /// </summary>
        public bool HasRules()
        {
            return HasStatementRules() || HasMatrixRules() || HasTruthTables();
        }

        public bool HasDataTypes()
        {
            return Datatypes != null && Datatypes.Any();
        }

        public bool HasEnums()
        {
            return Enums != null && Enums.Any();
        }

        /// <summary>
        /// Strips a leading "System." prefix, e.g. "System.String" becomes "String"; other names,
        /// null and empty are returned unchanged.
        /// </summary>
        public string NiceTypeName(string propertyTypeName)
        {
            if (!string.IsNullOrEmpty(propertyTypeName))
            {
                if (propertyTypeName.StartsWith("System."))
                {
                    return propertyTypeName.Substring(7);
                }
            }

            return propertyTypeName;
        }

        /// <summary>
        /// The list flag comes as text; anything bool.TryParse rejects counts as not a list, e.g.
        /// ("System.Int32", "True") gives "Int32[]" and ("System.Int32", "yes") gives "Int32".
        /// </summary>
        public string NiceDataDescriptionTypeName(string typeName, string isList)
        {
            bool isListAsBool = false;
            bool.TryParse(isList, out isListAsBool);

            if (isListAsBool)
            {
                return NiceTypeName(typeName) + "[]";
            }
            return NiceTypeName(typeName);
        }
    }

}
