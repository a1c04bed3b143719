using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Theme;
using Xunit;

namespace TorveNor.Tests
{
	public class ThemeDataTests
	{
		/// <summary>
		/// A device profile value never set is still unset once the theme is stored and read back
		/// (as ThemeEntity stores it), so the theme default can fill it in.
		/// </summary>
		[Fact]
		public void AnUnsetProfileValueStaysUnsetThroughSaveAndRead()
		{
			ThemeData theme = new ThemeData { DesktopDefaults = new ThemeDeviceProfile() };

			ThemeData copy = (ThemeData)ObjectGraphSerializer.Deserialize(ObjectGraphSerializer.Serialize(theme));

			Assert.False(copy.DesktopDefaults.HasContextMenuItemMinHeight);
		}
	}
}
