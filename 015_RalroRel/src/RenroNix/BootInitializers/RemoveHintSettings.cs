/*
 * Upgrade step at ImportComplete on all hosts that removes the stored HintsSettings entity and its
 * __INSTANCE entity from entity_header_data. On any driver other than PostgreSQL, it turns off the
 * table's delete trigger if one exists, deletes both rows, and turns the trigger back on. Each
 * command runs on its own, outside a transaction. The same pattern as the HTMLPortalSettings step
 * is used, with a different version and ordinal.
 */
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using System;
using System.Linq;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace RenroNix.BootInitializers
{
    public class RemoveHintSettings : IBootInitializable, IInitializeUpgrade
    {
        public void Initialize()
        {
            // PostgreSQL is excluded because the commands below use SQL Server catalog views and
            // syntax.
            if (!(DynamicORM.DatabaseDriver is PostgreSqlDatabase))
            {
                DynamicORM orm = new ORM<EntityHeaderData>();
                // Disabling inside IF EXISTS avoids an error on databases where the trigger was
                // never created.
                orm.RunCommandWithoutTransaction(new SqlStatementQuery(@"IF EXISTS (select * from sys.objects where type = 'TR' and name = 'entity_header_data_delete_trigger')
                                                                        begin
                                                                          exec sp_executesql N'DISABLE TRIGGER entity_header_data_delete_trigger ON entity_header_data'
	                                                                    end", false)
                {
                    CommandTimeout = 0
                });

                // Both ids are fixed strings; a missing row simply means zero rows deleted.
                orm.RunCommandWithoutTransaction(new SqlStatementQuery(@"DELETE entity_header_data WHERE id='TorveNor.Design.Hints.HintsSettings'", false)
                {
                    CommandTimeout = 0
                });
                orm.RunCommandWithoutTransaction(new SqlStatementQuery(@"DELETE entity_header_data WHERE id='TorveNor.Design.Hints.HintsSettings__INSTANCE'", false)
                {
                    CommandTimeout = 0
                });

                // Restores the trigger after both deletes.
                orm.RunCommandWithoutTransaction(new SqlStatementQuery(@"IF EXISTS (select * from sys.objects where type = 'TR' and name = 'entity_header_data_delete_trigger')
                                                                        begin
                                                                          exec sp_executesql N'ENABLE TRIGGER entity_header_data_delete_trigger ON entity_header_data'
	                                                                    end", false)
                {
                    CommandTimeout = 0
                });
            }

        }

        public int Ordinal { get { return 1001; } }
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
                return "Remove RemoveHintSettings.";
            }
        }

        /// <summary>
        /// OnlyRunIfUpgradingFrom supplies the version that decides, during an upgrade, whether
        /// this step runs.
        /// </summary>
        public Version OnlyRunIfUpgradingFrom => new Version("4.0.0.32600");
    }
}
