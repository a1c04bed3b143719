/*
 * Adds auditing to an insert-or-update statement by overriding its insert and update hooks. Each
 * hook first runs the base SQL, then reports the entity to the audit service with the current user
 * context. Errors from the notification are caught and logged as warnings, so the count from the
 * base hook is returned whether or not auditing succeeded. Every constructor passes its table,
 * schema, values and keys to the base unchanged and keeps the entity only for the notification.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Data;

namespace TorveNor.Data.ORMapper
{
    public class AuditInsertOrUpdateStatement : InsertOrUpdateStatement
    {
        /// <summary>
        /// The entity is not given to the base statement, so the SQL comes only from the arguments
        /// passed to the base constructors.
        /// </summary>
        private IORMEntity entity;

        public AuditInsertOrUpdateStatement(IORMEntity entity) : base()
        {
            this.entity = entity;
        }

        public AuditInsertOrUpdateStatement(IORMEntity entity, string tableName, bool assumeInsert) : base(tableName, assumeInsert)
        {
            this.entity = entity;
        }

        public AuditInsertOrUpdateStatement(IORMEntity entity, string tableName, string schemaName, bool assumeInsert) : base(tableName, schemaName, assumeInsert)
        {
            this.entity = entity;
        }

        public AuditInsertOrUpdateStatement(IORMEntity entity, string tableName, FieldSetValue[] values, FieldSetValue[] primaryKeyValues, bool assumeInsert) : base(tableName, values, primaryKeyValues, assumeInsert)
        {
            this.entity = entity;
        }

        protected override long RunInsertStatement(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            // The base count is captured before auditing so it can be returned unchanged if the
            // notification throws.
            long result = base.RunInsertStatement(conn, tr, driver);
            try
            {
                AuditService.Instance.NotifyEntityChanged(UserContextHolder.GetCurrent(), this.entity, ChangeType.Inserted);
            }
            catch (Exception ex)
            {
                LogConstants.ORM.Warn(ex, "Error notifying entity change to audit service");
            }
            return result;
        }

        protected override long RunUpdateStatement(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            long result = base.RunUpdateStatement(conn, tr, driver);
            try
            {
                // An entity that implements ILogicalDeleteEntity and has Deleted set to true is
                // audited as Deleted even though an UPDATE ran. For example, Deleted true gives
                // ChangeType.Deleted, while Deleted false, or an entity without that interface,
                // gives ChangeType.Updated.
                if (this.entity is ILogicalDeleteEntity && (this.entity as ILogicalDeleteEntity).Deleted)
                {
                    AuditService.Instance.NotifyEntityChanged(UserContextHolder.GetCurrent(), this.entity, ChangeType.Deleted);
                }
                else
                {
                    AuditService.Instance.NotifyEntityChanged(UserContextHolder.GetCurrent(), this.entity, ChangeType.Updated);
                }
                
            }
            catch (Exception ex)
            {
                LogConstants.ORM.Warn(ex, "Error notifying entity change to audit service");
            }
            return result;
        }
    }
}
