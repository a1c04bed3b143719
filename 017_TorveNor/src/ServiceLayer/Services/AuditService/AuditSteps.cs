/*
 * Exposes audit posting and lookup as flow-step methods, registered by the class attribute under
 * System and Auditing. Both post methods build an AuditEntity bound to the root user context and
 * pass it to AuditService.StoreAuditMessage, so the queued-or-immediate Process setting applies to
 * them too.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Data.ORMapper;
using System;

namespace TorveNor.ServiceLayer.Services.AuditService
{
    [ShapeImageAndColorProvider(null, "flow step images|system.svg")]
    [AutoRegisterMethodsOnClass(true, "System", "Auditing")]
    public static class AuditSteps
    {
        public static void PostAuditMessage(String fullTypeName, string entityId, ChangeType type, String message)
        {
            AuditEntity ae = new AuditEntity();
            // Account fields come from this root context when the record is saved; EntityFolderId
            // is never set here and PostAuditMessage leaves EntityName null.
            ae.UserContext = UserContextHolder.GetRootUserContext();

            ae.EntityId = entityId;
            ae.TimeOfChange = DateUtilities.Now();
            ae.EntityTypeName = fullTypeName;
            ae.TypeOfChange = type;
            ae.Notes = message;

            AuditService.StoreAuditMessage(ae);
        }

        public static void PostAuditMessageWithEntityName(String fullTypeName, string entityId, String entityName, ChangeType type, String message)
        {
            AuditEntity ae = new AuditEntity();
            ae.UserContext = UserContextHolder.GetRootUserContext();

            ae.EntityId = entityId;
            ae.TimeOfChange = DateUtilities.Now();
            ae.EntityTypeName = fullTypeName;
            ae.EntityName = entityName;
            ae.TypeOfChange = type;
            ae.Notes = message;

            AuditService.StoreAuditMessage(ae);
        }

        public static AuditEntity[] GetAuditMessages(String fullTypeName, string entityId)
        {
            ORM<AuditEntity> orm = new ORM<AuditEntity>();
            // Filters on the entity_id column alone and returns every matching record.
            return orm.Fetch(new FieldWhereCondition("entity_id", QueryMatchType.Equals, entityId));
        }
    }
}
