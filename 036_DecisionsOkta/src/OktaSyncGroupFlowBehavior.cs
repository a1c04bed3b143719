/*
 * Flow behavior for group sync flows that adds an OktaGroup input, named by INPUT_OKTA_GROUP, to
 * the base input declaration, and hides flow inputs.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.Okta
{
    public class OktaSyncGroupFlowBehavior : DefaultFlowBehavior
    {
        public const string INPUT_OKTA_GROUP = "OktaGroup";

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            var inputDataList = new List<DataDescription>(base.ProcessInputDeclaration(flow, inputData));
            // Appending after the base list leaves the base inputs in place and puts the group
            // last.
            inputDataList.Add(new DataDescription(typeof(OktaGroup), INPUT_OKTA_GROUP, false));
            return inputDataList.ToArray();
        }

        public override string Name => "Okta Sync Group Flow";

        public override bool ShowFlowInputs => false;

        public override bool IsUserSettable => false;
    }
}
