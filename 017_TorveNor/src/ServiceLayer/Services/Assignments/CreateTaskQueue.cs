/*
 * Input model for creating a task queue in either a new group or an existing one. GroupName and
 * GroupNamePick read and write the same groupName field. BooleanPropertyHidden ties each one's
 * visibility to NewGroup with opposite values: one is a free-text name, the other a dropdown of
 * cached group names. A separate flag records whether adhoc tasks are allowed.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [ValidationRules]
    public class CreateTaskQueue
    {
        private bool newGroup;

        [TorveNor.Design.Properties.PropertyClassification(0, "Create New Group", "Task Queue Setup")]
        public bool NewGroup
        {
            get { return newGroup; }
            set { newGroup = value; }
        }

        private string groupName;

        [EmptyStringRule]
        [BooleanPropertyHidden("NewGroup", false)]
        [TorveNor.Design.Properties.PropertyClassification(1, "Group Name", "Task Queue Setup")]
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        /// <summary>
        /// Reads every cached group's entity name on each call.
        /// </summary>
        public string[] AllGroupNames
        {
            get
            {
                return TorveNor.Data.ORMapper.EntityCache<TorveNor.ServiceLayer.Services.Accounts.Group>.GetCache().AllEntities.Select(g => g.EntityName).ToArray();
            }
        }

        /// <summary>
        /// Shares groupName with GroupName, so a value set through one is read back by the other,
        /// and both empty-string rules check the same field.
        /// </summary>
        [EmptyStringRule]
        [BooleanPropertyHidden("NewGroup", true)]
        [SelectStringEditor("AllGroupNames", SelectStringEditorType.DropdownList, true)]
        [TorveNor.Design.Properties.PropertyClassification(1, "Group Name", "Task Queue Setup")]
        public string GroupNamePick
        {
            get { return groupName; }
            set { groupName = value; }
        }

        private bool allowAdhocTasks;

        /// <summary>
        /// Order 3 places this after the group name entries, which share order 1.
        /// </summary>
        [TorveNor.Design.Properties.PropertyClassification(3, "Allow Adhoc Tasks", "Task Queue Setup")]
        public bool AllowAdhocTasks
        {
            get
            {
                return allowAdhocTasks;
            }
            set
            {
                allowAdhocTasks = value;
            }
        }

    }
}
