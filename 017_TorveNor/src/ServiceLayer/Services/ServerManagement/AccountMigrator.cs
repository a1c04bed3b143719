/*
 * Copies user accounts from an instance's own database into the platform's entity_account table,
 * one row at a time. ReadAccounts queries the instance database for accounts that are not deleted
 * and sit in the accounts folder, leaving out a fixed list of built-in accounts.
 * GetMigratableAccounts wraps each returned row in a MigratableAccount. Immigrate skips any
 * account whose e-mail or id already exists locally. Otherwise it bulk-copies the row with its
 * folder id replaced by the instance's contract folder, then assigns the account to the instance.
 * Each outcome, errors included, is logged and added as a comment on the instance data, and one
 * failing account does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class AccountMigrator : AbstractMigrator
    {
        /// <summary>
        /// Built-in accounts that are never copied; ReadAccounts turns each entry into an
        /// account_id DoesNotEqual condition, so adding an id here filters it out at query time.
        /// </summary>
        private static string[] NotMigratableAccounts = new string[]
        {
            "ADMINISTRATOR ACCOUNT",
            "SYSTEM ACCOUNT",
            Constants.GUEST_ACCOUNT_ID,
            "ALL USER ACCOUNT",
            "DESIGNER ACCOUNT",
            "INFRASTRUCTURE ADMIN ACCOUNT",
            "EXTERNAL_SYSTEM_ACCOUNT"
        };

        private const string MIGRATION_LOG_NAME = "Account Migrator";

        /// <summary>
        /// Keeps the whole source DataRow, not just the id and e-mail, because the bulk copy sends
        /// every column of the row to the target table.
        /// </summary>
        private class MigratableAccount
        {
            private readonly DataRow _dataRow;

            public MigratableAccount(DataRow dataRow)
            {
                // The as-casts give null for DBNull or non-string values, so AccountId and
                // EmailAddress can both be null.
                this.AccountId = dataRow["account_id"] as string;
                this.EmailAddress = dataRow["email_address"] as string;
                _dataRow = dataRow;
            }

            public string AccountId { get; set; }
            public string EmailAddress { get; set; }

            internal void Immigrate(string connectionString, string contractFolderId)
            {
                // This overwrites the value in the source row itself, so the copied row lands in
                // the target instance's contract folder rather than the folder it came from.
                _dataRow["entity_folder_id"] = contractFolderId;
                using (var dbInterface = MSSQLDatabaseInterface.GetInstance())
                {
                    var bulkCopyOptions = BulkCopyOptions.Default;
                    bulkCopyOptions.SkipMissingColumns = true;
                    // When this check returns false nothing is copied and an exception is raised
                    // here.
                    if (dbInterface.CanApplyBulkCopy(connectionString, "entity_account", bulkCopyOptions))
                    {
                        dbInterface.BulkCopy(connectionString, "entity_account", this.CreateDataTable(), bulkCopyOptions);
                    }
                    else
                    {
                        throw new InvalidOperationException($"Bulk copy into entity_account is not possible for account '{this.AccountId}'");
                    }
                }
            }

            /// <summary>
            /// Clone copies only the schema and ImportRow adds a copy of this one row, so the bulk
            /// copy always receives a single-row table carrying the rewritten folder id.
            /// </summary>
            private DataTable CreateDataTable()
            {
                var dt = _dataRow.Table.Clone();
                dt.ImportRow(_dataRow);
                return dt;
            }

            public override string ToString()
            {
                // Falls back to the id when the e-mail is null; Immigrate passes this value to
                // AssignAccountToInstanceByEmail.
                return EmailAddress ?? AccountId;
            }
        }

        public AccountMigrator(InstanceData instanceData) : base(instanceData)
        {
        }

        public override void Immigrate()
        {
            DataSet accountsData = ReadAccounts();
            string comment = null;

            // An empty array comes back for a null, table-less or row-less result, and then a
            // single "No accounts to migrate" comment is recorded.
            if (ArrayUtilities.IsEmpty(GetMigratableAccounts(accountsData)))
            {
                _instanceData.AddComment(MIGRATION_LOG_NAME, "No accounts to migrate");
                return;
            }

            foreach (var account in GetMigratableAccounts(accountsData))
            {
                try
                {
                    // The e-mail check runs before the id check, so an account that clashes on
                    // both is reported only for its e-mail.
                    if (AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), account.EmailAddress) != null)
                    {
                        comment = $"The account with e-mail '{account.EmailAddress}' can not be migrated - the account with the same e-mail already exists";
                        log.Warn(comment);
                        _instanceData.AddComment(MIGRATION_LOG_NAME, comment);
                        continue;
                    }

                    if (AccountService.Instance.GetByID(UserContextHolder.GetCurrent(), account.AccountId) != null)
                    {
                        comment = $"The account with Id '{account.AccountId}' can not be migrated - the account with the same Id already exists";
                        log.Warn(comment);
                        _instanceData.AddComment(MIGRATION_LOG_NAME, comment);
                        continue;
                    }

                    // The rows are read from the instance's connection string, but they are
                    // written through the platform's own database connection from Settings.
                    account.Immigrate(Settings.GetSettings().GetDatabaseConnectionString(), _instanceData.GetContractFolderId());

                    InstanceService.Instance.AssignAccountToInstanceByEmail(UserContextHolder.GetCurrent(), _instanceData.EntityId, account.ToString());

                    comment = $"The account '{account.EmailAddress}' was successfully migrated";
                    log.Debug(comment);
                    _instanceData.AddComment(MIGRATION_LOG_NAME, comment);
                }
                catch (Exception ex)
                {
                    // The exception is recorded and the loop moves on to the next account, so a
                    // partial migration can finish without raising an error.
                    log.Warn(ex, "Error immigrating account " + account?.ToString());
                    _instanceData.AddComment(MIGRATION_LOG_NAME, $"Error immigrating account {account} due to an error: {ex}");
                }
            }
        }

        private MigratableAccount[] GetMigratableAccounts(DataSet accountsData)
        {
            // Only the first table of the DataSet is read.
            if (accountsData == null || accountsData.Tables.Count == 0 || accountsData.Tables[0].Rows.Count == 0)
            {
                return new MigratableAccount[0];
            }

            var list = new List<MigratableAccount>();
            foreach (DataRow dataRow in accountsData.Tables[0].Rows)
            {
                list.Add(new MigratableAccount(dataRow));
            }

            return list.ToArray();
        }

        private DataSet ReadAccounts()
        {
            using (IORMDatabaseInterface instance = MSSQLDatabaseInterface.GetInstance())
            {
                // Queries run against the instance database, not the platform's own one.
                IDatabaseServer databaseServer = new ExternalDatabaseServer(instance, _instanceData.GetDatabaseConnectionString());

                AndWhereSet whereSet = new AndWhereSet();
                // Treats a null deleted flag as not deleted; the final filter is (deleted = false
                // OR deleted IS NULL) AND folder = ACCOUNTS FOLDER AND account_id is none of the
                // excluded ids.
                whereSet.WhereConditions.Add(new OrWhereSet(new FieldWhereCondition("deleted", QueryMatchType.Equals, false), new FieldWhereCondition("deleted", QueryMatchType.IsNull, true)));
                whereSet.WhereConditions.Add(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "ACCOUNTS FOLDER"));
                foreach (string notMigratingAccountId in NotMigratableAccounts)
                {
                    whereSet.WhereConditions.Add(new FieldWhereCondition("account_id", QueryMatchType.DoesNotEqual, notMigratingAccountId));
                }

                SimpleSelectStatement returnSetStatement = new SimpleSelectStatement("entity_account");
                returnSetStatement.WhereSets.Add(whereSet);

                return databaseServer.RunQuery(returnSetStatement);
            }
        }
    }
}
