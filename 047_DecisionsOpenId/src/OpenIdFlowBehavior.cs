/*
 * Declares the behavior attached to the login flow that an OpenID provider creates. It hides the
 * flow's inputs from designers and keeps users from picking this behavior by hand. It then appends
 * six fixed inputs after whatever inputs the base behavior already declares. The input names are
 * public constants so other code can look values up by the same strings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor;

namespace Decisions.OpenId
{
    public class OpenIdFlowBehavior : DefaultFlowBehavior
    {
        public const string INPUT_ACCT_CREATED = "New Account Created";
        public const string INPUT_ACCT = "User Account";
        public const string INPUT_RAW_ACCESS_TOKEN = "Raw Access Token";
        public const string INPUT_RAW_ID_TOKEN = "Raw Identity Token";
        public const string INPUT_ACCESS_TOKEN_PAIRS = "Access Token Pairs";
        public const string INPUT_ID_TOKEN_PAIRS = "Identity Token Pairs";

        public override string Name
        {
            get { return "OpenID Login Flow"; }
        }

        public override bool ShowFlowInputs
        {
            get
            {
                return false;
            }
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The base declaration stays first and the six inputs are appended in a fixed order. The
        /// third constructor argument is true only for the two TokenNameValuePair inputs and false
        /// for the other four.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            List<DataDescription> newDesc = new List<DataDescription>(base.ProcessInputDeclaration(flow, inputData));
            newDesc.Add(new DataDescription(typeof(bool), INPUT_ACCT_CREATED, false));
            newDesc.Add(new DataDescription(typeof(Account), INPUT_ACCT, false));
            newDesc.Add(new DataDescription(typeof(string), INPUT_RAW_ACCESS_TOKEN, false));
            newDesc.Add(new DataDescription(typeof(string), INPUT_RAW_ID_TOKEN, false));
            newDesc.Add(new DataDescription(typeof(TokenNameValuePair), INPUT_ACCESS_TOKEN_PAIRS, true));
            newDesc.Add(new DataDescription(typeof(TokenNameValuePair), INPUT_ID_TOKEN_PAIRS, true));
            return newDesc.ToArray();
        }
    }
}
