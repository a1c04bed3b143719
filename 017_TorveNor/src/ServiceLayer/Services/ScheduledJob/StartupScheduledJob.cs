/*
 * Job whose flow is queued once by DoInit to run immediately rather than on an interval; with
 * RunOnce set, DoInit stores it disabled before queueing, so later DoInit calls skip it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    [ORMEntity]
    [Writable]
    [Exportable]
    public class StartupScheduledJob : AbstractThreadBasedJob
    {

        [ORMField]
        [WritableValue]
        private bool runOnce;

        [PropertyClassification(4, "Run Once", "Setup")]
        public bool RunOnce { get => runOnce; set => runOnce = value; }
    }
}
