/*
 * Property bag describing one data member in a design session;
 * Extensions.GetDataMemberSessionValue fills it from a DefinedMemberEditor.
 */
namespace TorveNor.Design.DataStructure
{
	public class DataMemberSessionValue
    {
        public string Id { get; set; }

        public string ContextId { get; set; }

        public string FieldType { get; set; }
        
        public string RelationshipName { get; set; }

        public bool IsList { get; set; }
        
        /// <summary>
        /// Set from fatal-level issues only in the shown code.
        /// </summary>
        public bool HasValidationIssues { get; set; }
        
        public bool HasValidTypeName { get; set; }
        
        public bool IsComplexType { get; set; }
        
        public string TypeName { get; set; }

    }
}
