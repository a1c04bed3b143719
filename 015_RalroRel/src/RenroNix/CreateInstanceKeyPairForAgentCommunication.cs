using TorveNor;
using TorveNor.ServiceLayer;

namespace RenroNix;

/// <summary>
/// Runs in ApplicationBoot on the Control, Unmanaged and User hosts, so agent
/// RSA keys exist.
/// </summary>
public class CreateInstanceKeyPairForAgentCommunication : IBootInitializable
{
    public void Initialize()
    {
        EncryptionKeys.Instance.EnsureAgentRSABasedKeys();
    }


    public int Ordinal => 400;
    public InitializableHost[] Environments => new [] { InitializableHost.Control, InitializableHost.Unmanaged, InitializableHost.User };
    public InitializablePhase Phase => InitializablePhase.ApplicationBoot;
    public string Name => "Create Instance KeyPair For Agent Communication";
}
