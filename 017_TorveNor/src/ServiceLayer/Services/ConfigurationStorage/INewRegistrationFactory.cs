/*
 * A named factory that lists NewRegistrationItem choices for a folder and creates a registration
 * from an item id and a name.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public interface INewRegistrationFactory
    {
        string Name { get; }
        string NewEntityName { get; }
        NewRegistrationItem[] GetRegistrationItems(AbstractUserContext userContext, string folderId);
        NewRegistrationResult CreateRegistration(AbstractUserContext userContext, string folderId, string itemId, string providedName);
        /// <summary>
        /// Unlike the other members, this takes no user context.
        /// </summary>
        bool HasItems(string folderId);
    }
}
