namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// Registry of the fetchers that load platform entities which are not ORM entities, one per
	/// entity type.
	/// </summary>
	public class PlatformEntityFetcher : RegistrationBase<IPlatformEntityFetcher>
	{
		private static PlatformEntityFetcher instance = new PlatformEntityFetcher();

		public static PlatformEntityFetcher Instance
		{
			get { return instance; }
		}
	}
}
