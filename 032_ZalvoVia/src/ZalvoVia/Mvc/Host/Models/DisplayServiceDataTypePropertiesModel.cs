namespace ZalvoVia.Mvc.Host.Models
{
    using System.Web;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.ServiceInformation;
    using TorveNor.ServiceLayer.Utilities;
    using ZalvoVia.Mvc.Host.Helpers;
    using ZalvoVia.Security;

    /// <summary>
    /// This Model has used data types of element (service).
    /// e.g. TestServiceOperation used data type is TestServiceOperationResult, I use this model to render
    /// json schema.
    /// </summary>
    public class DisplayServiceDataTypePropertiesModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayServiceDataTypePropertiesModel"/> class.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        public DisplayServiceDataTypePropertiesModel(string typeName)
        {
            // The data types are fetched when the model is created, using the current user
            // context.
            var serv = ServiceHolder.ServiceInformationService;

            this.UsedDataTypes = serv.GetServiceUsedDataTypes(UserContextHolder.GetCurrent(), typeName);
        }

        /// <summary>
        /// Takes data types the caller has already fetched from the service information service.
        /// </summary>
        public DisplayServiceDataTypePropertiesModel(ServiceUsedDataType[] usedDataTypes)
        {
            this.UsedDataTypes = usedDataTypes;
        }

        /// <summary>
        /// Gets or sets the used data types.
        /// </summary>
        /// <value>
        /// The used data types.
        /// </value>
        public ServiceUsedDataType[] UsedDataTypes
        {
            get; set;
        }
    }
}
