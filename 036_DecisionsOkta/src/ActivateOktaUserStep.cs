/*
 * Activates an existing Okta user as a flow step. Run reads the "User" input, rejects users
 * without an Id, asks Okta to activate it, then fetches the user again so the output shows its new
 * state. The SendEmail setting controls two things: whether Okta emails the activation link, and
 * whether the step returns that link as an extra string output. OutcomeScenarios and Run must
 * therefore declare and fill the same outputs for each value of SendEmail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace Decisions.Okta
{
    [Writable]
    [AutoRegisterStep("Activate User", "Integration", "Okta")]
    public class ActivateOktaUserStep : ISyncStep, IDataConsumer, INotifyPropertyChanged
    {
        private const string PATH_DONE = "Done";
        private const string USER_INPUT = "User";
        private const string UPDATED_USER_OUTPUT = "Updated User";
        private const string ACTIVATION_LINK_OUTPUT = "User Activation Link";

        [WritableValue]
        private bool sendEmail = true;
        [PropertyClassification(0, "Send Activation Email", new string[] { "Settings" })]
        public bool SendEmail
        {
            get { return sendEmail; }
            // Also raising the change for OutcomeScenarios makes the designer rebuild the step's
            // outputs, so the link output appears or disappears as soon as the checkbox changes.
            set { sendEmail = value; OnPropertyChanged("SendEmail"); OnPropertyChanged("OutcomeScenarios"); }
        }

        public DataDescription[] InputData =>
            new DataDescription[]{
                new DataDescription(typeof(OktaUser), USER_INPUT)
            };

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<DataDescription> output = new List<DataDescription>();
                output.Add(new DataDescription(typeof(OktaUser), UPDATED_USER_OUTPUT));
                // The link output is declared only when no email is sent; Run adds the matching
                // value under the same condition.
                if (!sendEmail)
                    output.Add(new DataDescription(typeof(String), ACTIVATION_LINK_OUTPUT));
                return new OutcomeScenarioData[]{ new OutcomeScenarioData(PATH_DONE, output.ToArray()) };
            }
        }

        public ResultData Run(StepStartData data)
        {
            OktaUser user = data.Data[USER_INPUT] as OktaUser;
            OktaUserManagementMethods.VerifyUserHasId(user);

            global::Okta.Core.Clients.UsersClient client = OktaUserManagementMethods.GetUsersClient();
            Uri activationLink = client.Activate(user.Id, sendEmail);
            // The input object still holds its status from before activation, so the user is read
            // back from Okta to return current values.
            global::Okta.Core.Models.User activeUser = client.Get(user.Id);
            List<KeyValuePair<string, object>> returnData = new List<KeyValuePair<string, object>>();
            returnData.Add(new KeyValuePair<string, object>(UPDATED_USER_OUTPUT, new OktaUser(activeUser)));
            if (!sendEmail)
                returnData.Add(new KeyValuePair<string, object>(ACTIVATION_LINK_OUTPUT, activationLink.AbsoluteUri));
            return new ResultData(PATH_DONE, returnData.ToArray());
        }

        //== Boilerplate code ==//

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
