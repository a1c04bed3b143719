/*
 * Boot step listed for User and Unmanaged hosts in the ApplicationBoot phase at ordinal 300. Its
 * Initialize body is empty, so running it has no effect.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Utilities;

namespace RenroNix;

public class StartSocketServicePolicyListener : IBootInitializable, IInializableOrder
{
  public void Initialize()
  {
  }

  public int Ordinal => 300;

  public InitializableHost[] Environments => new InitializableHost[2]
  {
    InitializableHost.User,
    InitializableHost.Unmanaged
  };

  public InitializablePhase Phase => InitializablePhase.ApplicationBoot;

  public string Name => "Start Socket Service Policy Listener";
}
