using System.ComponentModel.DataAnnotations;

namespace RalroRel.Models.Account
{
    /// <summary>
    /// Model for the confirm account view
    /// </summary>
    public class ConfirmAccountModel
    {
        /// <summary>
        /// The name to use for the account
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The email address for the given account
        /// </summary>
        [Display(Name = "Email Address")]
        public string EmailAddress { get; set; }
    }
}
