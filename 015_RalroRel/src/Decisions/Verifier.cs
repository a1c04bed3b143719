/*
 * Checks whether an assembly file carries one fixed public key token. IsAssemblySignedByDecisions
 * loads the file with Assembly.LoadFrom and passes the result to IsAssemblySignedWith. That method
 * compares the lowercase hex form of the assembly's token with a literal.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;


namespace Decisions
{
	internal class Verifier
	{
		[DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
		private static extern bool StrongNameSignatureVerificationEx(
			string path, bool forceVerification, ref bool wasVerified);

		/// <summary>
		/// LoadFrom throws on a missing or unloadable file, so this method does not return false in
		/// that case.
		/// </summary>
		internal bool IsAssemblySignedByDecisions(string targetAssemblyFile)
		{
			bool verified = false;
			FileInfo fi = new FileInfo(targetAssemblyFile);
			string currentDir = fi.DirectoryName;
			Assembly targetAssembly = Assembly.LoadFrom(targetAssemblyFile);
			if (targetAssembly != null)
				verified = IsAssemblySignedWith(targetAssembly);

			return verified;
		}

		private bool IsAssemblyStrongNamed(Assembly asmbly)
		{
			bool verified = false;
			return StrongNameSignatureVerificationEx(asmbly.Location, false, ref verified);
		}

		private bool IsAssemblySignedWith(Assembly asmbly)
		{
			// The token bytes become hyphen-joined hex pairs, which are stripped and lowercased:
			// bytes 0x0A, 0xFF give "0A-FF" and then "0aff".
			string key = BitConverter.ToString(asmbly.GetName().GetPublicKeyToken())
				.Replace("-", string.Empty).ToLowerInvariant();
			return ("5da0309f838a40a7".Equals(key));
		}

		private byte[] ReadPublicKeyInFile(string keyFile)
		{
			byte[] publicKey = null;
			using (FileStream keyReader = File.Open(keyFile, FileMode.Open))
			{
				StrongNameKeyPair snPair = new StrongNameKeyPair(keyReader);
				publicKey = snPair.PublicKey;
				keyReader.Close();
			}
			return publicKey;
		}
	}
}
