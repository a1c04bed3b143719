namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// The action filters registered per entity type; each may take away or change the actions
	/// offered for an entity of that type.
	/// </summary>
	public class PlatformEntityFilterRegistration : RegistrationBase<IPlatformEntityActionFilter>
	{
		private static PlatformEntityFilterRegistration instance = new PlatformEntityFilterRegistration();

		public static PlatformEntityFilterRegistration Instance
		{
			get { return instance; }
		}
	}
}
