/*
 * Boot step that starts the control instance during the SystemBoot phase at ordinal 400, and only
 * in the Host environment.
 */
using TorveNor.ServiceLayer;
using RenroNix.Instances.Implementations;

namespace RenroNix;

public class StartControlInstance : IBootInitializable, IInializableOrder
{
  public void Initialize() => HostInstance.StartControlInstance();

  public int Ordinal => 400;

  public InitializableHost[] Environments => new InitializableHost[1]
  {
    InitializableHost.Host
  };

  public InitializablePhase Phase => InitializablePhase.SystemBoot;

  public string Name => "Start Primary Instance";
}
