// Stand-in for Rebex (not served): the SSH key exchange algorithms a session may offer.
using System;

namespace Rebex.Net
{
	[Flags]
	public enum SshKeyExchangeAlgorithm
	{
		DiffieHellmanGroup1SHA1 = 1,
		DiffieHellmanGroup14SHA1 = 2,
		DiffieHellmanGroupExchangeSHA1 = 4,
		DiffieHellmanGroupExchangeSHA256 = 8,
		EllipticCurveDiffieHellmanNistP256 = 16,
		EllipticCurveDiffieHellmanNistP384 = 32,
		EllipticCurveDiffieHellmanNistP521 = 64,
		Curve25519 = 128,
		DiffieHellmanGroup14SHA256 = 256,
		DiffieHellmanGroup16SHA512 = 512
	}
}
