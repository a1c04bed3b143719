/*
 * Posts an audit message for ORM entity changes, but only when the instance is past startup and
 * auditing is enabled in the module settings. Each change is filtered by entity kind and given a
 * description prefix, which an IAuditEntity may replace or veto. The message is sent through
 * AuditSteps with the type name and primary key, plus the entity name for AbstractEntity.
 */
using System;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.AuditService
{
    /// <summary>
    /// Audits changes to any ORM object
    /// </summary>
    public class DefaultAuditListener : IAuditListener
    {

        #region IAuditListener Members

        /// <summary>
        /// Stores audit
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="entity"></param>
        /// <param name="changeType"></param>
        public void EntityChanged(AbstractUserContext userContext, IORMEntity entity, ChangeType changeType)
        {
            // Changes made during startup, or before instance settings exist, are not audited.
            if (Settings.InstanceSettings == null || Settings.InstanceSettings.Status == InstanceStatus.Starting)
                return;

            DefaultAuditSettings settings = ModuleSettingsAccessor<DefaultAuditSettings>.Instance;
            if (settings.EnableAuditing)
            {
                if (userContext == null)
                {
                    // Audit with system user context.
                    userContext = new SystemUserContext();
                }
                // Checked only when auditing is enabled; otherwise the method returns without
                // touching entity.
                if (entity == null) throw new ArgumentNullException("entity");

                // Entities implementing IChangedEntity are audited regardless of the type
                // settings.
                bool shouldAudit = entity is IChangedEntity || DefaultAuditSettings.ShouldAudit(entity.GetType());
                if (!shouldAudit)
                    return;

                string prefix = AuditEntityHelper.GetDefaultAuditDescriptionPrefix(entity, changeType);
                if (entity is IAuditEntity)
                {
                    // AuditRecord replaces the default prefix through its out parameter, and a
                    // false result drops this change entirely.
                    if (!(entity as IAuditEntity).AuditRecord(changeType, out prefix))
                        // allow entity to not audit a change (may be because of the changeType that occured)
                        return;
                }
                else
                {
                    // pure ORM object
                    if (ArrayUtilities.IsNotEmpty(entity.GetOrigionalData()))
                    {
                        // Plain ORM objects get the fuller description only when original data is
                        // present; otherwise the default prefix stays.
                        prefix = AuditEntityHelper.GetDefaultAuditDescription(entity, changeType);
                    }
                }

                // The primary key value identifies the entity in the posted audit message.
                string keyOnObject = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, true);
                if(entity is AbstractEntity)
                {
                    AuditSteps.PostAuditMessageWithEntityName(entity.GetType().FullName, keyOnObject, (entity as AbstractEntity).EntityName, changeType, prefix);
                }
                else
                    AuditSteps.PostAuditMessage(entity.GetType().FullName, keyOnObject, changeType, prefix);
            }
        }

        #endregion
    }
}
