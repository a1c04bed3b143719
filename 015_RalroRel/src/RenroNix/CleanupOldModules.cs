using System;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using RenroNix.Modules;

namespace RenroNix;

/// <summary>
/// Boot task run in SystemBoot on the Control and User hosts to remove stale client files
/// and old module data.
/// </summary>
public class CleanupOldModules : IBootInitializable
{
    static Log log = new Log("CleanupOldModules");
    
    public void Initialize()
    {
        CleanupCuteSoftClient();
        ModuleImporter.CleanupModule("Decisions.ApplicationStore");
        ModuleImporter.CleanupModuleResources();
    }

    internal static void CleanupCuteSoftClient()
    {
        // This currently has to run as well as the ModuleImporter for "old" modules
        // We've been releasing the DISTRIBUTABLE as the client library instead of the COMPONENT itself
        ORM<WebPagesFile> orm = new ORM<WebPagesFile>();
        var files = orm.Fetch(false, false);
        // A null or empty fetch leaves nothing to delete.
        if (files != null && files.Length > 0)
        {
            // Names compare ignoring case, and entries with a null name are skipped. Only the
            // first match is deleted on each boot.
            var cuteSoftClient = files.FirstOrDefault(x => x.FileName != null &&
                                                           x.FileName.Equals("CuteSoft_Client.zip",
                                                               StringComparison.OrdinalIgnoreCase));
            if (cuteSoftClient != null)
            {
                orm.Delete(cuteSoftClient);
            }
        }
    }

    public int Ordinal => 1000;

    public InitializableHost[] Environments => new []{InitializableHost.Control, InitializableHost.User };
    public InitializablePhase Phase => InitializablePhase.SystemBoot;
    public string Name => "Cleanup Old Modules";
}
