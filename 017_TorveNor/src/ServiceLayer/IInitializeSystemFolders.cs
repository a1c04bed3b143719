/*
 * A single call that implementers use to create their system folders.
 */
namespace TorveNor.ServiceLayer
{
    public interface IInitializeSystemFolders 
    {
        void CreateSystemFolders();
    }
}
