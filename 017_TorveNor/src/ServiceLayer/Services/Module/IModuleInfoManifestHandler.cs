/*
 * One-method contract: LoadManifest takes no arguments and returns a ModuleInfoManifest.
 */
namespace TorveNor.ServiceLayer.Services.Module
{
    public interface IModuleInfoManifestHandler
    {

        ModuleInfoManifest LoadManifest();

    } //interface IModuleInfoManifestHandler
}
