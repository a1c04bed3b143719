/*
 * Application-boot step that writes the new version through ZenriVia, then marks the module
 * installation complete only when AllowToMarkAsNeedsInstall returns true.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Service;

namespace RenroNix;

public class WriteZenriVia : IBootInitializable, IInializableOrder
{
  public void Initialize()
  {
    ZenriVia.WriteNewVersion();
    if (!ServiceModuleInstallation.AllowToMarkAsNeedsInstall())
      return;
    ServiceModuleInstallation.InstallComplete();
  }

  public int Ordinal => 1000;

  public InitializableHost[] Environments => new InitializableHost[3]
  {
    InitializableHost.User,
    InitializableHost.Control,
    InitializableHost.Unmanaged
  };

  public InitializablePhase Phase => InitializablePhase.ApplicationBoot;

  public string Name => "Write ZenriVia";
}
