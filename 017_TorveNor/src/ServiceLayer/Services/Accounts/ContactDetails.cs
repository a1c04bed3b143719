/*
 * Editable contact data with a required mobile number and an SMS carrier chosen from a dropdown
 * filled with carrier names read through the ORM.
 */
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Notifications;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class ContactDetails
    {
        public ContactDetails()
        {
        }

        public ContactDetails(string mobileNumber)
        {
            this.MobileNumber = mobileNumber;
        }

        [PropertyClassification(new string[] { "Contact Details" }, "Mobile Number", 0)]
        [RequiredProperty("Mobile Number is required")]
        public string MobileNumber
        {
            get; set;
        }

        /// <summary>
        /// The editor attribute names the string "SMSCarriers", which matches the hidden list
        /// property below.
        /// </summary>
        [PropertyClassification(new string[] { "Contact Details" }, "SMS Carrier", 1)]
        [SelectStringEditor("SMSCarriers", SelectStringEditorType.DropdownList, true)]
        public string SMSCarrier
        {
            get; set;
        }

        [PropertyHidden(true)]
        public string[] SMSCarriers
        {
            get
            {
                // A new ORM is created and the carriers fetched on every read of this property;
                // nothing is cached.
                ORM<SMSCarrier> orm = new ORM<SMSCarrier>();
                SMSCarrier[] carriers = orm.Fetch(false, false);
                if (carriers != null && carriers.Length > 0)
                {
                    return carriers.Select((carrier) => carrier.EntityName).ToArray();
                }
                // When no carriers exist this returns null rather than an empty array.
                return null;
            }
        }

        /// <summary>
        /// Hidden from the editor and kept apart from MobileNumber, so callers can hold the
        /// previous number alongside the new one.
        /// </summary>
        [PropertyHidden]
        public string OldMobileNumber { get; set; }
    }
}
