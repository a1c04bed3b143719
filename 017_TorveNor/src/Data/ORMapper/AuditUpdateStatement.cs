/*
 * Executes an update through the base UpdateStatement and reports the entity to the audit service
 * as Updated, using the current user context. Unlike AuditInsertOrUpdateStatement, it does not
 * check ILogicalDeleteEntity, so an update that sets a logical Deleted flag is still audited as
 * Updated here. The constructors forward the table, schema, values and where conditions to the
 * base unchanged.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Data;

namespace TorveNor.Data.ORMapper
{
    public class AuditUpdateStatement : UpdateStatement
    {
        private IORMEntity entity;
        private Log log = new Log(typeof(AuditUpdateStatement));

        public AuditUpdateStatement(IORMEntity entity)
        { 
            this.entity = entity;
        }

        public AuditUpdateStatement(IORMEntity entity, string tableName) : base( tableName) 
        {
            this.entity = entity;
        }

        public AuditUpdateStatement(IORMEntity entity, string tableName, string schemaName) : base(tableName, schemaName)
        {
            this.entity = entity;
        }

        public AuditUpdateStatement(IORMEntity entity, string tableName, FieldSetValue[] values) : base(tableName, values)
        {
            this.entity = entity;
        }

        public AuditUpdateStatement(IORMEntity entity, string tableName, string schemaName, FieldSetValue[] values) : base(tableName, schemaName, values)
        {
            this.entity = entity;
        }

        public AuditUpdateStatement(IORMEntity entity, string tableName, FieldSetValue[] values, WhereCondition[] whereSets) : base(tableName, values, whereSets)
        {
            this.entity = entity;
        }

        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            // The count is returned as the base reports it. If the where conditions match zero
            // rows, the count is 0, yet the entity is still reported as Updated.
            long result = base.Execute(conn, tr, driver);
            try
            {
                AuditService.Instance.NotifyEntityChanged(UserContextHolder.GetCurrent(), this.entity, ChangeType.Updated);
            }
            catch(Exception ex)
            {
                // Exceptions from the audit service or the context lookup are only logged, so
                // auditing cannot fail an update that has already run.
                LogConstants.ORM.Warn(ex, "Error notifying entity change to audit service");
            }
            return result;
        }

    }
}
