using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.OpenAPI
{
    /// <summary>
    /// A field of a type generated from an OpenAPI specification, or the return type of one of its
    /// methods; stored under its OpenAPIDataType through the data_type_id column.
    /// </summary>
    [ORMEntity]
    [Writable]
    public class OpenAPIFieldInfo : BaseORMEntity
    {
        [WritableValue]
        [ORMPrimaryKeyField]
        public string OpenAPIFieldInfoId { get; set; }

        [WritableValue]
        [ORMField]
        public string Name { get; set; }

        [WritableValue]
        [ORMField]
        public string TypeName { get; set; }

        [WritableValue]
        [ORMField]
        public bool IsArray { get; set; }

        [WritableValue]
        [ORMField]
        public bool IsNullable { get; set; }

        [WritableValue]
        [ORMField]
        public bool IsPrimitive { get; set; }

        [WritableValue]
        [ORMField]
        public bool IsDictionary { get; set; }

        [WritableValue]
        [ORMField]
        public string DictionaryType1 { get; set; }

        [WritableValue]
        [ORMField]
        public string DictionaryType2 { get; set; }

        [WritableValue]
        [ORMField]
        public string OriginalVarName { get; set; }

        [WritableValue]
        [ORMField]
        public string OriginalTypeName { get; set; }

        public override string ToString()
        {
            return $"{Name} ({TypeName}{(IsArray ? "[]" : "")})";
        }
    }
}
