/*
 * Boot step that, in the ApplicationBoot phase of Unmanaged, Control and User instances, leaves
 * the generation to the CSS service.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.StyleSheet;

namespace RenroNix.BootInitializers
{
	/// <summary>
	/// Generates css style documents if they don't already exist
	/// </summary>
	public class CssDocumentsGenerator : IBootInitializable
	{
		public InitializableHost[] Environments => new InitializableHost[] {InitializableHost.Unmanaged, InitializableHost.Control, InitializableHost.User};

		public InitializablePhase Phase => InitializablePhase.ApplicationBoot;

		public string Name => "Css Document Generetor";

		/// <summary>
		/// Largest ApplicationBoot ordinal here, so it runs after 1001 and 1500.
		/// </summary>
		public int Ordinal => 100000;

		public void Initialize()
		{
			CssService.Instance.GenrateCssForDocumentsIfNotExist();
		}
	}
}
