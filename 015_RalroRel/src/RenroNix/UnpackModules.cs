/*
 * System-boot step for User and Unmanaged hosts that picks the modules to sync for this instance's
 * type and removes old installations of them. It then ensures each module is available, skipping
 * Decisions.Local.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using RenroNix.Modules;

namespace RenroNix;

public class UnpackModules : IBootInitializable, IInializableOrder, IInstanceAware
{
  public void Initialize()
  {
    string[] modulesToSync = ModulesHelper.GetModulesToSync(this.InstanceType);
    ModulesHelper.DeleteOldModuleInstallations(modulesToSync);
    foreach (string str in modulesToSync)
    {
      if (str != "Decisions.Local")
        ModulesHelper.EnsureModuleIsAvailable(str);
    }
  }

  public int Ordinal => 1100;

  public InitializableHost[] Environments => new InitializableHost[2]
  {
    InitializableHost.User,
    InitializableHost.Unmanaged
  };

  public InitializablePhase Phase => InitializablePhase.SystemBoot;

  public string Name => "Unpack Modules";

  /// <summary>
  /// Must be set before Initialize, because it selects which modules are synced.
  /// </summary>
  public InstanceType InstanceType { get; set; }
}
