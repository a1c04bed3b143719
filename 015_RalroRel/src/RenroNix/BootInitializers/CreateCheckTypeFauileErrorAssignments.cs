/*
 * Boot step that has the database failure error handler create its startup failure error
 * assignments during SystemBoot for Unmanaged, User and Control instances.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace RenroNix.BootInitializers
{
	internal class CreateCheckTypeFauileErrorAssignments : IBootInitializable
	{
		public void Initialize()
		{
			DatabaseFailureErrorHandler.GetInstance().CreateDatabaseStartupFailureErrorAssignments();
		}

		public int Ordinal
		{
			get
			{
				// 10001 is the highest SystemBoot ordinal here, so this step runs after the other
				// SystemBoot steps shown.
				return 10001;
			}
		}
		public TorveNor.ServiceLayer.InitializableHost[] Environments
		{
			get { return new TorveNor.ServiceLayer.InitializableHost[] { TorveNor.ServiceLayer.InitializableHost.Unmanaged, TorveNor.ServiceLayer.InitializableHost.User, TorveNor.ServiceLayer.InitializableHost.Control }; }
		}
		public TorveNor.ServiceLayer.InitializablePhase Phase
		{
			get { return TorveNor.ServiceLayer.InitializablePhase.SystemBoot; }
		}

		public string Name
		{
			get { return "Create CheckType Error Assignments"; }
		}
	}
}
