/*
 * Extension data attached to a folder that stores an OpenAPI integration's source URL, service
 * client name and raw definition JSON.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.OpenAPI
{
    /// <summary>
    /// Acts as the settings for a OpenAPI web service integration.
    /// </summary>
    [ExtensionForType(typeof(ServiceLayer.Services.Folder.Folder))]
    [Writable]
    [ServiceLayer.Utilities.Exportable]
    public class OpenAPIIntegration : AbstractEntityExtensionData
    {
        /// <summary>
        /// OpenAPIDataType rows refer to the integration through the same api_integration_id
        /// column.
        /// </summary>
        [ORMField("api_integration_id")]
        [WritableValue]
        public string OpenAPIIntegrationId { get; set; }

        [ORMField]
        [WritableValue]
        public string OriginalURL { get; set; }
        [ORMField]
        [WritableValue]
        public string ServiceClientName { get; set; }

        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        public string OpenAPIDefintionJSON { get; set; }

        /// <summary>
        /// A fixed false marks these settings as not user-settable.
        /// </summary>
        public override bool IsUserSettable { get { return false; } }
    }
}
