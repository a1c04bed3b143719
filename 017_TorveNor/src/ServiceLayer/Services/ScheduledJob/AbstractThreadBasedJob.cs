/*
 * Base for stored scheduled jobs, each naming a flow to run and a thread queue to run it on, with
 * subclasses adding the timing. RunIntervalJob refetches these fields on every run to decide
 * whether to start the flow, so edits to Enabled or OnlyRunOnJobServer take effect on the next
 * run. Export carries the referenced flow registration along with the job.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    [Writable]
    [Exportable]
    public abstract class AbstractThreadBasedJob : AbstractFolderEntity, IExportable
    {
        protected AbstractThreadBasedJob()
        {
            // Every job is filed under this one folder id, whatever its subclass.
            EntityFolderID = "SCHEDULED JOBS";
        }

        [PropertyClassification(-1, "Job Name", "Setup")]
        [EmptyStringRule]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }

        [PropertyClassification(0, "Enabled", "Setup")]
        public bool Enabled { get => !disabled; set => disabled = !value; }

        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;

        [PropertyHidden()]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        [ORMField]
        [WritableValue]
        private string runFlowId;

        [PropertyClassification(1, "Flow", "Setup")]
        [ElementRegistrationPickerEditor(ElementType.Flow)]
        [EmptyStringRule]
        public string RunFlowId { get => runFlowId; set => runFlowId = value; }

        [ORMField]
        [WritableValue]
        private bool onlyRunOnJobServer;
        [ORMField]
        [WritableValue]
        private bool disabled;
        [ORMField]
        [WritableValue]
        private string threadQueueName = "Scheduled Jobs";
        [PropertyClassification(2, "Thread Queue Name", "Setup")]
        public string ThreadQueueName { get => threadQueueName; set => threadQueueName = value; }
        [PropertyClassification(3, "Only Run On Job Server", "Setup")]


        public bool OnlyRunOnJobServer { get => onlyRunOnJobServer; set => onlyRunOnJobServer = value; }


        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> list = base.GetActions(userContext, types).ToList();
            // The Edit action is appended unconditionally, on top of whatever the base returns for
            // the requested types.
            list.Add(new EditEntityAction(GetType(), "Edit", null));
            return list.ToArray();
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // Export yields only the flow registration named by runFlowId, or an empty array when
            // no flow is set.
            if (!string.IsNullOrEmpty(runFlowId))
                return new IORMEntity[] { new ORM<ElementRegistration>().Fetch(runFlowId) };
            else
                return new IORMEntity[] { };
        }
    }
}
