/*
 * Defines the behavior for flows that send password reset messages. Users cannot pick it, its
 * inputs are hidden, and it adds string inputs AccountId and NewPassword to whatever the flow
 * already declares.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class PasswordResetCommunicationFlowBehavior : DefaultFlowBehavior
    {
        public override bool IsUserSettable => false;

        public override bool ShowFlowInputs => false;

        public override string Name => "Password Reset Communication Flow Handler";

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            // Existing inputs come first in their original order. Names are not checked, so an
            // existing AccountId input would appear twice.
            List<DataDescription> dataDescriptions = new List<DataDescription>(inputData);

            dataDescriptions.AddRange(new DataDescription[]{
                new DataDescription(typeof(string), "AccountId"),
                new DataDescription(typeof(string), "NewPassword"),
            });
            return dataDescriptions.ToArray();
        }

        public override string GetDescription()
        {
            return null;
        }
    }
}
