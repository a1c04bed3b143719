/*
 * A definition context that is initialised from a connection context id, optionally with an object
 * id. It can be stored or have its connection info reloaded, and it carries a read-write FolderId.
 */
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    public interface IDatabaseDefinitionContext
    {
        void Init(string connectionContextId);
        void Init(string connectionContextId, string objectId);
        void Store();
        void ReloadConnectionInfo();

        string FolderId
        {
            get;
            set;
        }
    }
}
