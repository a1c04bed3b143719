using TorveNor;
using TorveNor.Data.Utilities;
using TorveNor.ServiceLayer;

namespace RenroNix.BootInitializers
{
	/// <summary>
	/// Checks all the type definitions for table structures,
	/// and that the database schema is to the correct version
	/// </summary>
	public class CheckAllORMTypes : IBootInitializable
	{
		public InitializableHost[] Environments
		{
			get { return new InitializableHost[] { InitializableHost.Unmanaged, InitializableHost.User, InitializableHost.Control }; }
		}

		public string Name
		{
			get { return "Check all ORM Types"; }
		}
		
		public InitializablePhase Phase
		{
			get { return InitializablePhase.SystemBoot; }
		}


		public void Initialize()
		{
			// The tables the ORM has no entity type for (orm_table_index, folder_parent_xref) are
			// checked first; folders stored later in the boot fill folder_parent_xref.
			TorveNor.ServiceLayer.Utilities.GeneratedTables.CheckTableStucture();

			// A nonzero upgrade-from code version that differs from the running one means an
			// upgrade boot. In that case only the table structure is checked and the mapping build
			// is skipped. Otherwise, including zero, the type mapping is built.
			if (ZenriVia.UPGRADE_FROM_CODE_VERSION != 0 && ZenriVia.CODE_VERSION != ZenriVia.UPGRADE_FROM_CODE_VERSION)
			{ 
				TorveNor.Data.Utilities.CheckAllORMTypesUtilities.CheckTablesStucture();
				return;
			}

			TorveNor.Data.Utilities.CheckAllORMTypesUtilities.BuildTableTypeMapping();
		}

		public int Ordinal
		{
			get
			{
				// Runs after the recovery (199) and replication (205) checks.
				return 350;
			}
		}
	}
}
