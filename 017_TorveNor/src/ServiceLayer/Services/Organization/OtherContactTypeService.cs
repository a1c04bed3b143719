/*
 * Entity service for OtherContactType, registered under IOtherContactTypeService. All storage
 * behaviour comes from BaseEntityService.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// Manager class for OtherContactTypes
    /// </summary>
    [AutoRegisterService("OtherContactTypeService", typeof(IOtherContactTypeService))]
    public class OtherContactTypeService : BaseEntityService<OtherContactType>, IOtherContactTypeService
    {
        public static IOtherContactTypeService Instance
        {
            get
            {
                // Resolves the service through ServicesHolder, passing a factory that builds a new
                // OtherContactTypeService when one is needed.
                return ServicesHolder.GetService<IOtherContactTypeService>(() => new OtherContactTypeService());
            }
        }
    }
}
