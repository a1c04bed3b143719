/*
 * Workflow step that takes account and group IDs, looks them up through the account service under
 * the current user context, and returns the lookup result as its single output. InputData and
 * OutcomeScenarios declare the input and output names that Run reads and writes, so those strings
 * must match. When the service reports unresolved IDs, an optional BadAssignments input chooses
 * whether to log or throw.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps.Accounts
{
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.StepImplementations;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Services.Accounts;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.ServiceLayer;

    [Writable]
    [AutoRegisterStep("Get Accounts and Groups", "Integration", "Internal Services", "AccountService")]
    internal class AccountsAndGroupsStep : Design.Flow.ISyncStep, IDataConsumer
    {
        private BadAssignment badAssignment = BadAssignment.LogError;

        #region Properties

        [PropertyHidden]
        public BadAssignment BadAssignmentObject { get { return badAssignment; } set { badAssignment = value; } }

        #endregion

        #region Step Definition

        public DataDescription[] InputData
        {
            get
            {
                // Run casts the AccountsAndGroups value to string[], so this input must carry an
                // array even though it is described with type string.
                List<DataDescription> inputs = new List<DataDescription>(new[] {
                new DataDescription(new QuameVex(typeof(string)), "AccountsAndGroups", true, true, false),
                new DataDescription(new QuameVex(typeof(BadAssignment)), "BadAssignments", false, false, false),
                });
                return inputs.ToArray();
            }
        }
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // There is one outcome, and its name and output entry must match what Run puts
                // into its ResultData.
                return new[]
                    {
                        new OutcomeScenarioData("Accounts and Groups",
                            new DataDescription[] {
                                new DataDescription(new QuameVex(typeof(AccountAndGroupsReturn)), "AccountAndGroupOutput", false, false, false)}
                        )
                    };
            }
        }

        #endregion

        public ResultData Run(StepStartData data)
        {
            Log log = new Log("FlowStep");

            //Collect the inputs.
            List<string> idArrayList = new List<string>();
            // A missing input leaves the list empty, so the service is still called with a
            // zero-length array.
            if (data.Data.ContainsKey("AccountsAndGroups"))
                idArrayList.AddRange((string[])data.Data["AccountsAndGroups"]);

            // Get Accounts and Groups
            AccountAndGroupsReturn accountAndGroupsReturn = new AccountAndGroupsReturn();

            accountAndGroupsReturn = AccountService.Instance.GetAccountAndGroupInfo(UserContextHolder.GetCurrent(), idArrayList.ToArray());

            // Null or empty BadIds skip the policy check. If there are bad IDs but no
            // BadAssignments input, nothing is logged and the result is returned as usual.
            if (accountAndGroupsReturn.BadIds != null && accountAndGroupsReturn.BadIds.Length > 0)
            {
                if (data.Data.ContainsKey("BadAssignments"))
                {
                    BadAssignment bad = (BadAssignment)data.Data["BadAssignments"];
                    // Only LogError and ThrowException have an effect here. Any other value falls
                    // through, and the result is returned with its BadIds intact.
                    if (bad == BadAssignment.LogError)
                    {
                        log.Debug("accountAndGroupsReturn  has BadIds");
                    }
                    if (bad == BadAssignment.ThrowException)
                    {
                        throw new LoggedException("BadAssignment Exception");
                    }
                }
            }

            Dictionary<string, object> resultData = new Dictionary<string, object>();
            resultData["AccountAndGroupOutput"] = accountAndGroupsReturn; ;
            return new ResultData("Accounts and Groups", resultData);
        }
    }

}
