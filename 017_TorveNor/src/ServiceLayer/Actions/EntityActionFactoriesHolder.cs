/*
 * A shared registry of entity action factories, created once in a static field and returned by
 * GetInstance.
 */
namespace TorveNor.ServiceLayer.Actions
{
	public class EntityActionFactoriesHolder : RegistrationBase<IEntityActionFactory>
	{
		public EntityActionFactoriesHolder() : base(true) { }

		private static EntityActionFactoriesHolder instance = new EntityActionFactoriesHolder();
		public static EntityActionFactoriesHolder GetInstance()
		{
			return instance;
		}
	}
}
