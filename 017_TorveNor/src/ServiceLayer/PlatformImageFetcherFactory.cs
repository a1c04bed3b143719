namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// Registry of the image fetchers by the entity type they fetch images for.
	/// </summary>
	public class PlatformImageFetcherFactory : RegistrationBase<IPlatformImageFetcher>
	{
		private static readonly PlatformImageFetcherFactory instance = new PlatformImageFetcherFactory();

		public static PlatformImageFetcherFactory Instance
		{
			get { return instance; }
		}
	}
}
