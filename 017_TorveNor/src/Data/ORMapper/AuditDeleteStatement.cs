/*
 * Runs a delete through the base statement and then reports the entity, with the current user
 * context, to the audit service as Deleted. The report is sent only after base.Execute returns, so
 * a delete that throws is never audited.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Data;

namespace TorveNor.Data.ORMapper
{
    public class AuditDeleteStatement : DeleteStatement
    {
        IORMEntity entity;

        public AuditDeleteStatement(IORMEntity entity)
        { 
            this.entity = entity;
        }

        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            long result = base.Execute(conn, tr, driver);
            try
            {
                AuditService.Instance.NotifyEntityChanged(UserContextHolder.GetCurrent(), this.entity, ChangeType.Deleted);
            }
            catch (Exception ex)
            {
                // A failure in the audit call is only logged as a warning, and the base row count
                // is still returned.
                LogConstants.ORM.Warn(ex, "Error notifying entity change to audit service");
            }
            return result;
        }

    }
}
