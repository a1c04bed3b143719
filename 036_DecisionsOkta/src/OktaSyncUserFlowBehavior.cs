/*
 * Flow behavior for user sync flows that adds an OktaUser input and two string inputs, for the
 * role and manager attribute names, to the base inputs. It hides flow inputs and offers a single
 * Done outcome that carries a string account id.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.Okta
{
    public class OktaSyncUserFlowBehavior : DefaultFlowBehavior
    {
        public const string INPUT_OKTA_USER = "OktaUser";
        public const string INPUT_ROLE_ATTRIBUTE = "RoleAttribute";
        public const string INPUT_MANAGER_ATTRIBUTE = "ManagerAttribute";
        /// <summary>
        /// These constants give the input and output names one shared spelling for code that fills
        /// or reads them.
        /// </summary>
        public const string OUTPUT_ACCOUNT_ID = "accountId";

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            var inputDataList = new List<DataDescription>(base.ProcessInputDeclaration(flow, inputData));
            inputDataList.Add(new DataDescription(typeof(OktaUser), INPUT_OKTA_USER, false));
            inputDataList.Add(new DataDescription(typeof(string), INPUT_ROLE_ATTRIBUTE, false));
            inputDataList.Add(new DataDescription(typeof(string), INPUT_MANAGER_ATTRIBUTE, false));
            return inputDataList.ToArray();
        }

        public override string Name => "Okta Sync User Flow";

        public override bool ShowFlowInputs => false;

        public override bool IsUserSettable => false;

        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                // A new array is built on each read, so a caller that changes one result does not
                // affect later reads.
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done", new DataDescription(typeof(string), OUTPUT_ACCOUNT_ID))
                };
            }
        }
    }
}
