/*
 * Entity extension for Folder that shows first, middle and last name and job title in a Person
 * Info group. It holds no values of its own: each getter and setter goes to the Account returned
 * by AccountService for the current user context, fetched anew on every access. The data therefore
 * follows whichever context is current, not anything stored with the folder. IsUserSettable is
 * false.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;


namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    [ExtensionForType(typeof(TorveNor.ServiceLayer.Services.Folder.Folder))]
    public class PersonData : AbstractEntityExtensionData
    {
        public PersonData()
        {
        }

        [DataMember]
        [PropertyClassification(new string[] { "Person Info" }, "First Name", 0)]
        public string FirstName
        {
            get
            {
                // Looks up the current account on every read, the same as the other properties.
                Account account = GetAccount();
                return account.FirstName;
            }
            set { GetAccount().FirstName = value; }
        }

        /// <summary>
        /// Labelled Middle Name in the classification but backed by Account.MiddleInitial.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Person Info" }, "Middle Name", 1)]
        public string MiddleInitial
        {
            get { return GetAccount().MiddleInitial; }
            set { GetAccount().MiddleInitial = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Person Info" }, "Last Name", 2)]
        public string LastName
        {
            get { return GetAccount().LastName; }
            set { GetAccount().LastName = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Person Info" }, "Job Title", 3)]
        public string JobTitle
        {
            get { return GetAccount().JobTitle; }
            set { GetAccount().JobTitle = value; }
        }

        /// <summary>
        /// Uses UserContextHolder.GetCurrent rather than a context passed in, so the result depends
        /// on the context current at the time of the call.
        /// </summary>
        public Account GetAccount()
        {
            return AccountService.Instance.GetCurrentAccount(UserContextHolder.GetCurrent());
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }
    }
}
