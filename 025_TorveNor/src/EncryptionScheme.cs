/*
 * Choice between probabilistic and deterministic encryption.
 */
namespace TorveNor
{
    public enum EncryptionScheme
    {
        Probabilistic,
        Deterministic
    }
}
