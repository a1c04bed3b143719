/*
 * Deterministic encryption maps equal plaintexts to equal ciphertexts; probabilistic encryption
 * does not.
 */
using System.Security.Cryptography;
using TorveNor;
using TorveNor.Utilities;

namespace TorveNor
{
	public enum EncryptionScheme
	{
		Probabilistic,
		Deterministic
	}
}
