/*
 * Stores one dependency issue as an ORM record that pairs a target element with an element it
 * depends on. The record exposes entity actions for handling the issue and can turn itself into a
 * SystemValidationIssue for the validation system. Both of these fetch the two registrations by
 * id, and an element that cannot be fetched is quietly left out.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ElementUsage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Utilities.SystemValidation;
using RenroNix;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [ORMEntity]
    public class SystemDependencyIssueHeader : BaseORMEntity, IPlatformEntity
    {
        [ORMPrimaryKeyField]
        public string Id { get; init; }
        [ORMField]
        public string TargetId { get; init; }
        [ORMField]
        public string DependencyId { get; init; }

        public string GetEntityShortName() => StringUtils.SplitCamelCaseString(this.GetType().Name, false);
        public string GetEntityDescription() => this.GetType().FullName;

        /// <summary>
        /// Builds at most three actions. The first two, edit target (order 1) and edit dependency
        /// (order 2), are added only when the registration is found and offers an edit action.
        /// Clear Issue (order 3) is always added.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var actions = new List<BaseActionType>();

            ElementRegistration reg = ElementRegistrationUtils.Fetch(this.TargetId, false);
            if(reg != null)
            {
                var action = ElementRegistrationUtils.GetEditAction(reg)?.Also(action =>
                {
                    action.Name = "Edit Dependent Element";
                    action.InvokeEntityId = TargetId;
                    action.Order = 1;
                });
                if (action != null)
                {
                    actions.Add(action);
                }
            }

            reg = ElementRegistrationUtils.Fetch(this.DependencyId, false);
            if (reg != null)
            {
                var action = ElementRegistrationUtils.GetEditAction(reg)?.Also(action =>
                {
                    action.Name = "Edit Dependency";
                    action.InvokeEntityId = DependencyId;
                    action.Order = 2;
                });
                if (action != null)
                {
                    actions.Add(action);
                }
            }

            // After a yes/no confirmation, Clear Issue unregisters the issue with this record's
            // Id.
            actions.Add(new YesNoAction("Clear Issue", null, new InvokeServiceMethod((_, _) => { SystemDependencyValidation.UnRegisterIssues(new[] { this.Id }); }), "Clear Issue", "Are you sure you want to clear this issue?").Also(action => action.Order = 3));

            return actions.ToArray();
        }

        /// <summary>
        /// Returns null when either element cannot be fetched. Otherwise the issue reuses this
        /// record's Id, and its name puts the dependency element first and the target second.
        /// </summary>
        public SystemValidationIssue GetSystemValidationIssue()
        {
            // Check if the issue is not likely resolved
            var reg = ElementRegistrationUtils.Fetch(DependencyId, false);
            var target = ElementRegistrationUtils.Fetch(TargetId, false);
            if (reg != null && target != null)
            {
                var issue = new SystemValidationIssue();
                issue.Id = this.Id;
                issue.Name = $"Element '{reg.Name}' has a broken dependency with '{target.Name}'";
                issue.EntityType = typeof(SystemDependencyIssueHeader);
                issue.ValidationItemType = "Broken Dependency";
                return issue;
            }
            return null;
        }
    }
}
