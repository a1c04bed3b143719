/*
 * Posts each entity change to the audit service, unless instance settings are missing, the
 * instance is starting, or the module's auditing setting is off. A missing user context is
 * replaced by the system context.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.AuditService.Default
{
	public class DefaultAuditListener : IAuditListener
	{
		public void EntityChanged(AbstractUserContext userContext, IORMEntity entity, ChangeType type)
		{
			// This check comes before the null-entity test, so a null entity during startup
			// returns quietly instead of throwing.
			if (Settings.InstanceSettings == null
			    || Settings.InstanceSettings.Status == InstanceStatus.Starting)
			{
				return;
			}
			if (userContext == null)
			{
				userContext = new SystemUserContext();
			}
			if (entity == null)
			{
				throw new ArgumentNullException(nameof (entity));
			}
			if (!ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().EnableAuditing)
			{
				return;
			}
			AuditService.Instance.PostAudit(userContext, entity, type, null);
		}
	}
}
