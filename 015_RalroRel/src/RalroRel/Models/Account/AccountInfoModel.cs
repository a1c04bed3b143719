/*
 * Holds a person's account profile as plain string properties, with DisplayName attributes
 * supplying the label text views show beside each field.
 */
using System.ComponentModel;

namespace RalroRel.Models.Account
{

    public class AccountInfoModel
    {
        /// <summary>
        /// FolderID has no DisplayName, so any label generated for it falls back to the property
        /// name.
        /// </summary>
        public string FolderID { get; set; }

        [DisplayName("First Name:")]
        public string FirstName { get; set; }

        [DisplayName("Middle Initial:")]
        public string MiddleInitial { get; set; }

        [DisplayName("Last Name:")]
        public string LastName { get; set; }

        [DisplayName("Address 1:")]
        public string Address1 { get; set; }

        [DisplayName("Address 2:")]
        public string Address2 { get; set; }

        [DisplayName("City:")]
        public string City { get; set; }

        [DisplayName("State:")]
        public string State { get; set; }

        [DisplayName("Country:")]
        public string Country { get; set; }

        /// <summary>
        /// PostalCode is a string, so leading zeros and letters are kept as entered.
        /// </summary>
        [DisplayName("Postal Code:")]
        public string PostalCode { get; set; }

        [DisplayName("Email Address:")]
        public string EmailAddress { get; set; }

        [DisplayName("Twitter Id:")]
        public string TwitterId { get; set; }
    }

}
