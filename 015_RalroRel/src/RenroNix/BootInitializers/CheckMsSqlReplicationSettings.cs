/*
 * For MSSQL databases with a replication publication name configured, checks that publication and
 * then the text replication size, both against the instance's database connection string.
 */
using TorveNor;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;

namespace RenroNix.BootInitializers
{
	public class CheckMsSqlReplicationSettings : IBootInitializable
	{
		public InitializableHost[] Environments
		{
			get { return new InitializableHost[] { InitializableHost.Unmanaged, InitializableHost.User, InitializableHost.Control }; }
		}

		public string Name
		{
			get { return "Check Publication Name"; }
		}

		public InitializablePhase Phase
		{
			get { return InitializablePhase.SystemBoot; }
		}

		public void Initialize()
		{
			// Other database types skip the step entirely.
			if (Settings.GetSettings().DataBaseType != DataBaseTypeEnum.MSSQL)
			{
				return;
			}
			var publicationName = Settings.GetSettings().MSSqlReplicationPublicationName;

			// A null or empty publication name also skips both checks.
			if (string.IsNullOrEmpty(publicationName))
			{
				return;
			}

			MSSQLReplicationHelper.CheckPublication(Settings.GetSettings().GetDatabaseConnectionString(), publicationName);
			MSSQLReplicationHelper.CheckTextReplSize(Settings.GetSettings().GetDatabaseConnectionString());
		}

		public int Ordinal
		{
			get
			{
				// Sorts after the disaster recovery step at 199.
				return 205;
			}
		}
	}
}
