/*
 * Designer step that resets a directory password. It reads the user name and new password from its
 * input data, finds the matching server registration, strips domain or email parts from the name,
 * and sets the password. It ends in Done, or in Failed with an error message when no server
 * matches the name. InputData and OutcomeScenarios declare the same keys and outcome names that
 * Run uses, so a rename has to change both.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Linq;

namespace ActiveDirectory
{
    [EmbeddedElement]
    [AutoRegisterStep("Set New Password", "Integration/Active Directory/Users")]
    public class SetPasswordStep : ISyncStep, IDataConsumer
    {
        private static TorveNor.Log log = new TorveNor.Log("Active Directory");


        public ResultData Run(StepStartData data)
        {
            // Both values are cast directly, so a value that is not a string makes the cast throw
            // instead of leading to Failed.
            var userName = (string)data.Data["User Name"];
            var newpw = (string)data.Data["New Password"];
            string errorMessage = null;

            ActiveDirectoryUtilities utilities = new ActiveDirectoryUtilities();
            ActiveDirectoryServerRegistation server = utilities.GetServerByUserName(userName);
            if (server != null)
            {
                // This is the same reduction as in ADSteps.SetPassword: text after the first
                // backslash for a domain-prefixed name, then the part before '@' when the original
                // name contains the default email domain.
                string afterDomainPrefix = userName;
                if (userName.StartsWith(server.DomainName, StringComparison.OrdinalIgnoreCase) ||
                    userName.StartsWith(server.DomainLoginPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    afterDomainPrefix = userName.Substring(userName.IndexOf("\\") + 1);
                }

                if (userName.Contains(server.DefaultEmailDomain))
                {
                    afterDomainPrefix = userName.Split('@')[0];
                }

                log.Debug("Resetting password for user: {0}", afterDomainPrefix);
                server.SetUserPassword(afterDomainPrefix, newpw);
            }
            else
            {
                log.Warn("Trying to do an AD password reset for a user but no matching AD server could be found.");
                errorMessage = "Server could not be found for this user.";
                return new ResultData("Failed", new DataPair[] { new DataPair("Error Message", errorMessage) });
            }

            return new ResultData("Done");
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] {
                    new OutcomeScenarioData("Done"),
                    new OutcomeScenarioData("Failed", new DataDescription(typeof(string), "Error Message"))
                };
            }
        }
        

        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] {
                    new DataDescription(typeof(string), "User Name"),
                    new DataDescription(typeof(string), "New Password")
                };
            }
        }
    }
}
