using TorveNor.ServiceLayer;
using Xunit;

namespace TorveNor.Tests
{
	public class SettingsEncryptionTests
	{
		/// <summary>
		/// A value encrypted with the installation's settings key (kept in Keys.dat) is marked as
		/// encrypted and reads back as the plain text.
		/// </summary>
		[Fact]
		public void AnEncryptedSettingReadsBackAsItsPlainText()
		{
			string encrypted = Settings.Encrypt("Host=localhost;Password=secret");

			Assert.True(Settings.IsEncrypted(encrypted));
			Assert.DoesNotContain("secret", encrypted);
			Assert.Equal("Host=localhost;Password=secret", Settings.DecryptedString(encrypted));
		}
	}
}
