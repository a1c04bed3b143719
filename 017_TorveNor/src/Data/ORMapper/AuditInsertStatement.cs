/*
 * Executes an insert through the base InsertStatement and then tells the audit service that the
 * entity was inserted, passing the current user context. The constructors forward the table,
 * schema and value arguments to the base and keep the entity for the notification. Audit failures
 * are caught and logged as a warning, so the insert result is returned either way.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Data;

namespace TorveNor.Data.ORMapper
{
    public class AuditInsertStatement : InsertStatement
    {
        private IORMEntity entity;
        private Log log = new Log(typeof(AuditInsertStatement));

        public AuditInsertStatement(IORMEntity entity)
        { 
            this.entity = entity;
        }

        public AuditInsertStatement(IORMEntity entity, string tableName) : base( tableName) 
        {
            this.entity = entity;
        }

        public AuditInsertStatement(IORMEntity entity, string tableName, string schemaName) : base(tableName, schemaName)
        {
            this.entity = entity;
        }

        public AuditInsertStatement(IORMEntity entity, string tableName, List<FieldSetValue> values) : base(tableName, values)
        {
            this.entity = entity;
        }

        public AuditInsertStatement(IORMEntity entity, string tableName, string schemaName, List< FieldSetValue> values) : base(tableName, schemaName, values)
        {
            this.entity = entity;
        }

        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            // The audit call runs after base.Execute returns and does not wait for the transaction
            // tr to commit.
            long result = base.Execute(conn, tr, driver);

            try
            {
                AuditService.Instance.NotifyEntityChanged(UserContextHolder.GetCurrent(), this.entity, ChangeType.Inserted);
            }
            catch (Exception ex)
            {
                // Exceptions from the user context lookup or from the audit service stop here, so
                // the caller never sees them.
                LogConstants.ORM.Warn(ex, "Error notifying entity change to audit service");
            }
            return result;
        }
    }
}
