/*
 * Describes one OpenAPI type of an integration as an ORM-mapped, writable, exportable folder
 * entity. Its fields live in a one-to-many relationship keyed by data_type_id, and AllProperties,
 * AllPropertyTypes and ToString all read through it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.OpenAPI
{
    /// <summary>
    /// Represents a complex type defined by the OpenAPI specificationi
    /// </summary>
    [ORMEntity]
    [Writable]
    [ServiceLayer.Utilities.Exportable]
    public class OpenAPIDataType : AbstractFolderEntity
    {
        [WritableValue]
        [ORMPrimaryKeyField]
        public string OpenAPIDataTypeId { get; set; }

        /// <summary>
        /// This maps to the same api_integration_id column as
        /// OpenAPIIntegration.OpenAPIIntegrationId, and that shared column ties the type to its
        /// integration.
        /// </summary>
        [WritableValue]
        [ORMField("api_integration_id")]
        public string OpenAPIIntegrationId { get; set; }

        [WritableValue]
        [ORMField]
        public string Name { get; set; }

        /// <summary>
        /// The relationship carries no writable or field attributes, so its items are reached only
        /// through AllProperties.
        /// </summary>
        private ORMOneToManyRelationship<OpenAPIFieldInfo> fields = new ORMOneToManyRelationship<OpenAPIFieldInfo>("data_type_id", false);

        [WritableValue]
        [ORMField]
        public string ORMName { get; set; }

        [WritableValue]
        [ORMField]
        public bool IsPrimitive { get; set; }

        public OpenAPIFieldInfo[] AllProperties
        {
            get { return fields.Items; }
            set { fields.Items = value; }
        }

        [WritableValue]
        [ORMField]
        public string OriginalName { get; set; }

        [WritableValue]
        [ORMField]
        public bool HasUserId { get; set; }

        [WritableValue]
        [ORMField]
        public string FullTypeName { get; set; }

        public string[] AllPropertyTypes()
        {
            // One type name per field, in AllProperties order, with duplicates kept.
            return AllProperties.Select(x => x.TypeName).ToArray<string>();
        }

        public override string ToString()
        {
            var str = string.Join(", ", AllProperties.Select(x => x.ToString()));
            // Example: for FullTypeName "Ns.Pet" and fields rendering as "id" and "name", the
            // result is "Ns.Pet has the following fields id, name".
            return $"{FullTypeName} has the following fields {str}";
        }
    }


}
