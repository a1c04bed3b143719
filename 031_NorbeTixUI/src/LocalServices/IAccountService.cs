/*
 * Access to the current account, a per-folder view permission check, and session action setup.
 */
using TorveNor.ServiceLayer.Services.Accounts;

namespace NorbeTix.UI.LocalServices
{
    public interface IAccountService
    {
        Account Account { get; }
        bool CanViewFolder(string folderId);

        void SetupSessionActionsType();
    }
}
