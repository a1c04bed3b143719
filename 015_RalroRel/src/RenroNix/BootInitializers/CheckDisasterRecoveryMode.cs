/*
 * When the connection holder reports disaster recovery mode, probes the instance's configured
 * database connection and logs a fatal message if it opens. It then switches the holder to
 * recovery mode whether or not the connection opened.
 */
using TorveNor;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.ServiceLayer;
using System;
using System.Data;

namespace RenroNix.BootInitializers
{
	public class CheckDisasterRecoveryMode : IBootInitializable
	{
		public InitializableHost[] Environments
		{
			get { return new InitializableHost[] { InitializableHost.Unmanaged, InitializableHost.User, InitializableHost.Control }; }
		}

		public string Name
		{
			get { return "Check Disaster Recovery Mode"; }
		}

		public InitializablePhase Phase
		{
			get { return InitializablePhase.SystemBoot; }
		}

		public void Initialize()
		{

			if (ConnectionStringHolder.IsDisasterRecoveryMode())
			{
				var db = DatabaseDriversInfo.GetDriver(Settings.GetSettings().DataBaseType, Settings.InstanceSettings.DatabaseConnectString, null);

				string server = null, dataBase = null;
				db.ParseConnectionString(Settings.InstanceSettings.DatabaseConnectString, out server, out dataBase);

				IDbConnection connection = db.CreateConnection(dataBase);
				try
				{
					// Open followed at once by Close only tests reachability; if Open throws,
					// control skips the log and goes to the empty catch.
					connection.Open();

					connection.Close();

					new Log(nameof(CheckDisasterRecoveryMode))
						.Fatal("Platform will be run on secondary database connection but the primary connection is available.  Please work to manually restore connectivity to the primary database as soon as possible.");

				}
				catch (Exception)
				{
				}
				finally
				{
					// Runs after a successful probe and after a failed one alike.
					ConnectionStringHolder.SwitchToRecoveryMode();
				}
			}
		}

		public int Ordinal
		{
			get
			{
				// 199 puts this ahead of the SystemBoot steps at 205 and 350.
				return 199;
			}
		}
	}
}
