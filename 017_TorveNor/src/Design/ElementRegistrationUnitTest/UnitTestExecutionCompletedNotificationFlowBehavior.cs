/*
 * Adds two inputs to a flow: the UnitTest records fetched through the ORM, and the broken-test
 * notification addresses from DesignerSettings. ProcessInputDeclaration declares both after any
 * base inputs, and ProcessInputValues fills them under the same names before the base class
 * processes the data.
 */
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;


namespace TorveNor.Design.ElementRegistrationUnitTest
{
    public class UnitTestExecutionCompletedNotificationFlowBehavior : DefaultFlowBehavior
    {
        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            // A null base declaration is treated as empty, so the two inputs are still declared.
            return new List<DataDescription>(base.ProcessInputDeclaration(flow,inputData) ?? new DataDescription[0]) { new DataDescription(typeof(UnitTest), "All Unit Tests", true),
            new DataDescription(typeof(string), "Notify To Emails", true),
            }.ToArray();
        }

        public override void ProcessInputValues(Flow.Flow flow, FlowStateData data)
        {
            // The keys repeat the names declared in ProcessInputDeclaration.
            data.Add(new KeyValuePairDataStructure("All Unit Tests", new ORM<UnitTest>().Fetch(false,false)));
            data.Add(new KeyValuePairDataStructure("Notify To Emails", ModuleSettingsAccessor<DesignerSettings>.GetSettings().NotifyOnBrokenTests));
            base.ProcessInputValues(flow, data);
        }
    }


}
