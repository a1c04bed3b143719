/*
 * Holds an Active Directory login to test, as a data-contract object with two serialized string
 * properties. Both are grouped under the "Test Settings" classification: UserId at order 0, then
 * Password at order 1.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using TorveNor;
using TorveNor.Utilities.RESTServices;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    [DataContract]
    public class TestADCredentialsObject
    {
        public TestADCredentialsObject()
        {

        }

        /// <summary>
        /// This is the user one is trying to authenticate as in Active Directory (presumably).
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(new[] { "Test Settings" }, "Domain\\Username to Test", 0)]
        public string UserId
        {
            get;
            set;
        }

        /// <summary>
        /// Carries the PasswordText marker on top of its classification; UserId has no such marker.
        /// </summary>
        [DataMember]
        [PasswordText]
        [PropertyClassification(new[] { "Test Settings" }, "Password to Test", 1)]
        public string Password
        {
            get;
            set;
        }
    }

    
}
