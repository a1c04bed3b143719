/*
 * Declares hooks for a prototype instance: a post-initialize callback, a database copy and a start
 * decision.
 */
namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public interface IPrototypeInstanceController
    {
        void AfterInitialize(bool isStarted);
        void CopyDatabase(string instanceName, string databaseName);
        bool ShouldBeStarted();
    }
}
