/*
 * Enums naming symmetric, hash and asymmetric algorithm choices matching
 * System.Security.Cryptography classes.
 */
using System.Security.Cryptography;

namespace TorveNor
{
	public enum SymetricalCryptographyTypes
	{
		DES,
		TripleDES,
		Rijndael,
		RC2,
		Aes
	}

	public enum HashCryptographyTypes
	{
		MD5,
		SHA1,
		SHA256,
		SHA384,
		SHA512
	}

	public enum AsymetricalCryptographyTypes
	{
		RSA
	}
}
