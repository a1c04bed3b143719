/*
 * Upgrade step at ImportComplete on all hosts that deletes the two entity_header_data rows stored
 * for HTMLPortalSettings: the settings row and its __INSTANCE row. It runs four separate commands
 * without a transaction: disable the entity_header_data delete trigger if it exists, delete each
 * row, then re-enable the trigger. OnlyRunIfUpgradingFrom supplies the version that the upgrade
 * check compares against.
 */
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using System;
using System.Linq;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace RenroNix.BootInitializers
{
    public class RemoveHTMLPortalSettings : IBootInitializable, IInitializeUpgrade
    {
        public void Initialize()
        {
            // The statements are T-SQL (sys.objects, sp_executesql, DELETE without FROM), so a
            // PostgreSQL database skips the whole step.
            if (!(DynamicORM.DatabaseDriver is PostgreSqlDatabase))
            {
                DynamicORM orm = new ORM<EntityHeaderData>();
                // The IF EXISTS test on sys.objects lets the command succeed when no such trigger
                // exists; disabling it keeps the deletes below from firing it.
                orm.RunCommandWithoutTransaction(new SqlStatementQuery(@"IF EXISTS (select * from sys.objects where type = 'TR' and name = 'entity_header_data_delete_trigger')
                                                                        begin
                                                                          exec sp_executesql N'DISABLE TRIGGER entity_header_data_delete_trigger ON entity_header_data'
	                                                                    end", false)
                {
                    CommandTimeout = 0
                });

                // Deleting a row that is not there affects nothing and raises no error, so running
                // the step again does no harm.
                orm.RunCommandWithoutTransaction(new SqlStatementQuery(@"DELETE entity_header_data WHERE id='TorveNor.ServiceLayer.Services.Portal.HTMLPortalSettings'", false)
                {
                    CommandTimeout = 0
                });
                orm.RunCommandWithoutTransaction(new SqlStatementQuery(@"DELETE entity_header_data WHERE id='TorveNor.ServiceLayer.Services.Portal.HTMLPortalSettings__INSTANCE'", false)
                {
                    CommandTimeout = 0
                });

                // Turns the trigger back on so later deletes on entity_header_data fire it again.
                orm.RunCommandWithoutTransaction(new SqlStatementQuery(@"IF EXISTS (select * from sys.objects where type = 'TR' and name = 'entity_header_data_delete_trigger')
                                                                        begin
                                                                          exec sp_executesql N'ENABLE TRIGGER entity_header_data_delete_trigger ON entity_header_data'
	                                                                    end", false)
                {
                    CommandTimeout = 0
                });
            }
        }

        public int Ordinal { get { return 1000; } }
        public InitializableHost[] Environments
        {
            get
            {
                return new InitializableHost[]
                {
                    InitializableHost.User,
                    InitializableHost.Control,
                    InitializableHost.Unmanaged
                };
            }
        }

        public InitializablePhase Phase
        {
            get
            {
                return InitializablePhase.ImportComplete;
            }
        }

        public string Name
        {
            get
            {
                return "Remove HTMLPortalSettings.";
            }
        }

        public Version OnlyRunIfUpgradingFrom => new Version("3.5.0.30309");
    }
}
