/*
 * A named group of registration factories, fetched per user and folder.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public interface INewRegistrationCategory
    {
        string Name { get; }
        INewRegistrationFactory[] GetRegistrationFactories(AbstractUserContext userContext, string folderId);
    }
}
