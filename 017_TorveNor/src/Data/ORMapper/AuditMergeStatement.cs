/*
 * Adds auditing to an upsert merge. After the base RunMergeStatement executes, the entity is
 * reported to the audit service as ChangeType.Merge with the current user context. No distinction
 * between inserted and updated rows is made here. Audit errors are logged, and the merge count is
 * still returned.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Data;

namespace TorveNor.Data.ORMapper
{
    public class AuditMergeStatement: UpsertMergeStatement
    {
        private IORMEntity entity;

        public AuditMergeStatement(IORMEntity entity) : base()
        {
            this.entity = entity;
        }

        public AuditMergeStatement(IORMEntity entity, string tableName) : base(tableName)
        {
            this.entity = entity;
        }

        protected override long RunMergeStatement(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            long result = base.RunMergeStatement(conn, tr, driver);
            try
            {
                AuditService.Instance.NotifyEntityChanged(UserContextHolder.GetCurrent(), this.entity, ChangeType.Merge);
            }
            catch (Exception ex)
            {
                LogConstants.ORM.Warn(ex, "Error notifying entity change to audit service");
            }
            return result;
        }
    }
}
