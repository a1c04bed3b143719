/*
 * Holds the fields for creating a user account: a hidden FolderID for the accounts folder, set
 * through the one-argument constructor, and Email, First Name, Last Name and Password shown in
 * that order under "Account".
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    /// <summary>
    /// Form for creating a user account in the accounts folder it was started from.
    /// </summary>
    [DataContract]
    public class AddAccount
    {
        public AddAccount()
        {
        }

        public AddAccount(string folderID)
        {
            this.FolderID = folderID;
        }

        /// <summary>
        /// Hidden from the editor, so the folder can only come from the constructor or the
        /// serializer.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string FolderID { get; set; }

        /// <summary>
        /// The only field marked required here; the other three may be left empty.
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { "Account" }, "Email", 0)]
        [RequiredProperty("Email is Required")]
        public string Email { get; set; }

        [DataMember]
        [PropertyClassification(new[] { "Account" }, "First Name", 1)]
        public string FirstName { get; set; }

        [DataMember]
        [PropertyClassification(new[] { "Account" }, "Last Name", 2)]
        public string LastName { get; set; }

        [DataMember]
        [PropertyClassification(new[] { "Account" }, "Password", 3)]
        [PasswordText]
        public string Password { get; set; }
    }
}
