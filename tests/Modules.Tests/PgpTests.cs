/*
 * Runs the PGP module's steps against the real gpg command-line tool. Each test instance has its
 * own temporary gpg home directory. The Gpg helper runs every gpg command there in batch mode,
 * giving the key passphrase on the command line. Dispose stops the gpg-agent started for that home
 * and then deletes the directory. The test has to generate and export the key pair first, because
 * every step after that takes the armored keys.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Britevio.PGP.Steps;
using Decisions.PGP.Steps;
using Org.BouncyCastle.Bcpg;
using TorveNor.Data.DataTypes;
using Xunit;

namespace Modules.Tests
{
	/// <summary>
	/// The PGP module's steps on a key pair that gnupg (Debian's gnupg) makes: a file signed and
	/// encrypted by the step is decrypted and its signature checked by gpg, and decrypted back by the
	/// step; a wrong passphrase gets nothing back; a clear-signed text is verified by gpg, and a file
	/// encrypted by the step is decrypted by gpg.
	/// </summary>
	public class PgpTests : IDisposable
	{
		/// <summary>
		/// A new directory is created for each instance, and xUnit makes one instance per test, so
		/// every test starts with an empty keyring.
		/// </summary>
		private readonly string home = Directory.CreateTempSubdirectory("pgp").FullName;

		/// <summary>
		/// Returns gpg's standard output decoded as UTF-8 with its standard error appended, so
		/// callers can search the decrypted text and gpg's status report in one string. A non-zero
		/// exit code fails the test, with the error text as the message.
		/// </summary>
		private string Gpg(string arguments, byte[] input = null)
		{
			// With --batch and --pinentry-mode loopback, gpg takes the passphrase from
			// --passphrase instead of prompting for it; --yes answers gpg's confirmation questions
			// without stopping.
			ProcessStartInfo start = new ProcessStartInfo("gpg", "--homedir " + home + " --batch --yes --pinentry-mode loopback --passphrase secret " + arguments)
			{ RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			using (Process gpg = Process.Start(start))
			{
				if (input != null)
					gpg.StandardInput.BaseStream.Write(input);
				// Standard input is closed even when nothing was written, so a gpg command that
				// reads input sees its end and does not wait for more.
				gpg.StandardInput.Close();
				MemoryStream output = new MemoryStream();
				gpg.StandardOutput.BaseStream.CopyTo(output);
				string error = gpg.StandardError.ReadToEnd();
				// Waiting only after both streams have been read to their ends means that the exit
				// code checked below is final.
				gpg.WaitForExit();
				Assert.True(gpg.ExitCode == 0, error);
				return Encoding.UTF8.GetString(output.ToArray()) + error;
			}
		}

		[Fact]
		public void AFileSignedAndEncryptedIsReadByGnupgAndDecryptedBack()
		{
			new PGPInitializer().ValidateLicenseData(false, null);
			// Parameter file for unattended key generation: an RSA primary key and an RSA subkey
			// of 2048 bits each, with no expiry. The passphrase is the same one Gpg passes, and
			// %commit makes gpg create the key.
			File.WriteAllText(Path.Combine(home, "key"), "Key-Type: RSA\nKey-Length: 2048\nSubkey-Type: RSA\nSubkey-Length: 2048\nName-Real: Flow Signer\nName-Email: signer@example.org\nExpire-Date: 0\nPassphrase: secret\n%commit\n");
			Gpg("--gen-key " + Path.Combine(home, "key"));
			// The armored keys are passed to the steps as ASCII bytes, in the form the steps take
			// key parameters.
			byte[] publicKey = Encoding.ASCII.GetBytes(Gpg("--armor --export signer@example.org"));
			byte[] privateKey = Encoding.ASCII.GetBytes(Gpg("--armor --export-secret-keys signer@example.org"));
			byte[] text = Encoding.UTF8.GetBytes("invoice 42: paid");

			// ModuleStep.Run binds each named pair to the step method's parameter of that name.
			// The file is signed with SHA-256, encrypted with an integrity check, and not written
			// in binary form.
			FileData sealedFile = (FileData)ModuleStep.Run(ModuleStep.Method(typeof(PGPSteps), nameof(PGPSteps.SignAndEcryptFile)),
				("internalFileLabel", "invoice.txt"), ("publicKey", publicKey), ("privateKey", privateKey), ("privateKeyPassword", "secret"),
				("data", text), ("binary", false), ("outputFileName", "invoice.txt.asc"), ("withIntegrityCheck", true), ("algorithm", HashAlgorithmTag.Sha256));

			// gpg prints the plaintext first and then its signature report on standard error, so
			// the same string is checked with StartsWith for the text and with Contains for the
			// signer.
			string read = Gpg("--decrypt", sealedFile.Contents);
			Assert.StartsWith("invoice 42: paid", read);
			Assert.Contains("Good signature from \"Flow Signer <signer@example.org>\"", read);

			FileData decrypted = (FileData)ModuleStep.Run(ModuleStep.Method(typeof(PGPSteps), nameof(PGPSteps.DecryptFile)),
				("privateKey", privateKey), ("privateKeyPassword", "secret"), ("file", sealedFile));
			Assert.Equal(text, decrypted.Contents);

			// The step's own error comes back as the InnerException of what Run throws, which is
			// why the message is read from there.
			Exception refused = Assert.ThrowsAny<Exception>(() => ModuleStep.Run(ModuleStep.Method(typeof(PGPSteps), nameof(PGPSteps.DecryptFile)),
				("privateKey", privateKey), ("privateKeyPassword", "wrong"), ("file", sealedFile)));
			Assert.Contains("Wrong Password", refused.InnerException.Message);

			FileData clearSigned = (FileData)ModuleStep.Run(ModuleStep.Method(typeof(PGPSteps), nameof(PGPSteps.ClearSignFile)),
				("privateKey", privateKey), ("privateKeyPassword", "secret"), ("data", Encoding.UTF8.GetBytes("invoice 42\npaid\n")), ("algorithm", HashAlgorithmTag.Sha256), ("outputFileName", "invoice.txt.asc"));
			// --verify checks the clear-signed text against the public key in this home's keyring.
			Assert.Contains("Good signature from \"Flow Signer <signer@example.org>\"", Gpg("--verify", clearSigned.Contents));

			FileData encrypted = (FileData)ModuleStep.Run(ModuleStep.Method(typeof(PGPSteps), nameof(PGPSteps.EncryptFile)),
				("publicKey", publicKey), ("data", text), ("binary", false), ("outputFileName", "invoice.txt.asc"));
			// This file is encrypted only, with no signature, and gpg can still decrypt it because
			// the secret key is in the keyring.
			Assert.StartsWith("invoice 42: paid", Gpg("--decrypt", encrypted.Contents));
		}

		public void Dispose()
		{
			// Stops the agent that gpg started for this home before the directory is deleted.
			Process.Start("gpgconf", "--homedir " + home + " --kill gpg-agent").WaitForExit();
			Directory.Delete(home, true);
		}
	}
}
