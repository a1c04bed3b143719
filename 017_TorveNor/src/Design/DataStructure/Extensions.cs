/*
 * Extension methods that turn a DefinedMemberEditor into session data: a DataMemberSessionValue
 * snapshot and a dotted session path.
 */
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.DataStructure
{
	public static class Extensions
    {
        public static DataMemberSessionValue GetDataMemberSessionValue(this DefinedMemberEditor dataMember, string contextId)
        {
            var rv = new DataMemberSessionValue();

            var typeName = dataMember.Advanced.RelatedToDataType;
            // Valid when the related type is the id of a cached DefinedDataStructure or a
            // DefinedFieldType name.
            var validTypeNames = EntityCache<DefinedDataStructure>.GetCache().GetById(typeName) != null || System.Enum.GetNames(typeof(DefinedFieldType)).Contains(typeName);

            rv.ContextId = contextId;
            rv.IsList = dataMember.Advanced.IsList;
            rv.FieldType = dataMember.FieldType.ToString();
            rv.RelationshipName = dataMember.RelationshipName;
            rv.Id = dataMember.Advanced.Id;
            // Only fatal-level issues count; warnings leave this false.
            rv.HasValidationIssues = dataMember.GetValidationIssues().Where(v => v.Level == BreakLevel.Fatal).ToArray().Length != 0;
            // A null or empty related type is never complex, whatever IsSimpleType says.
            rv.IsComplexType = !string.IsNullOrEmpty(dataMember.Advanced.RelatedToDataType) && !dataMember.Advanced.IsSimpleType;
            rv.HasValidTypeName = validTypeNames;
            rv.TypeName = dataMember.Advanced.RelatedToDataType;

            return rv;

        }

        public static string GetDataMemberSessionPath(this DefinedMemberEditor dataMember,  string sessionPath)
        {
            // Example: path "root" and Id "m1" give "root.m1".
            return sessionPath + "." + dataMember.Advanced.Id;
        }
    }
}
