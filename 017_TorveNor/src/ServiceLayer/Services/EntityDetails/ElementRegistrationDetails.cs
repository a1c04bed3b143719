/*
 * Gives element registrations their own details type. It adds no fields, so its content comes
 * entirely from AbstractFolderEntityDetails, and it is listed as a known type on
 * PlatformEntityDetails.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    #region ElementRegistrationDetails

    [DataContract]
    public class ElementRegistrationDetails : AbstractFolderEntityDetails
    {
        public ElementRegistrationDetails()
        {
            
        }

        public ElementRegistrationDetails(ElementRegistration elementRegistration) : base(elementRegistration)
        {
        }
    }
    #endregion
}
