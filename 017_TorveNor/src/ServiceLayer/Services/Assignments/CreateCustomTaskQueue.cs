/*
 * Input model for setting up a task queue from three strings: a queue name, a report id and a
 * group picked from a dropdown. Each of the three carries an empty-string validation rule. The
 * dropdown's choices come from AllGroupNames, which the editor attribute names as a string.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.validation.Rules;
using System.Threading.Tasks;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [ValidationRules]
    public class CreateCustomTaskQueue
    {
        private string groupName;

        private string taskQueueName;

        [EmptyStringRule]
        [TorveNor.Design.Properties.PropertyClassification(0, "Task Queue Name", "Task Queue Setup")]
        public string TaskQueueName
        {
            get
            {
                return taskQueueName;
            }
            set
            {
                taskQueueName = value;
            }
        }

        private string reportId;

        /// <summary>
        /// The report value is kept in the reportId field.
        /// </summary>
        [EmptyStringRule]
        [TorveNor.Design.Properties.PropertyClassification(0, "Task Report", "Task Queue Setup")]
        public string Report
        {
            get
            {
                return reportId;
            }
            set
            {
                reportId = value;
            }
        }

        /// <summary>
        /// Reads the entity name of every cached group on each call, so the list matches the cache
        /// at the moment it is read.
        /// </summary>
        public string[] AllGroupNames
        {
            get
            {
                return TorveNor.Data.ORMapper.EntityCache<TorveNor.ServiceLayer.Services.Accounts.Group>.GetCache().AllEntities.Select(g => g.EntityName).ToArray();
            }
        }

        /// <summary>
        /// The first argument names AllGroupNames as a string, so renaming that property needs this
        /// argument changed too.
        /// </summary>
        [EmptyStringRule]
        [SelectStringEditor("AllGroupNames", SelectStringEditorType.DropdownList, true)]
        [TorveNor.Design.Properties.PropertyClassification(1, "Group Name", "Task Queue Setup")]
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }
    }
}
