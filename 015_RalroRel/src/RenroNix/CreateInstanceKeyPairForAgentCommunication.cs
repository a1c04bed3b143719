using TorveNor;
using TorveNor.ServiceLayer;

namespace RenroNix;

/// <summary>
/// Runs after startup in the system process, a standalone executable or an unknown host, so agent
/// RSA keys exist.
/// </summary>
public class CreateInstanceKeyPairForAgentCommunication : IBootInitializable
{
    public void Initialize()
    {
        EncryptionKeys.Instance.EnsureAgentRSABasedKeys();
    }


    public int Ordinal => 400;
    public InitializableHost[] Environments => new [] { InitializableHost.DecisionsSystemProcess, InitializableHost.StandaloneExecutable, InitializableHost.Unknown };
    public InitializablePhase Phase => InitializablePhase.PostStartAsync;
    public string Name => "Create Instance KeyPair For Agent Communication";
}
