/*
 * Carries a password change request: a blank input fails with "*", the confirmation must equal
 * NewPassword, and Error and SuccessMessage return the outcome to the view.
 */
using System.ComponentModel.DataAnnotations;
namespace RalroRel.Models.Account
{

    public class ChangePasswordModel
    {
        [Required(ErrorMessage = "*")]
        public string EmailAddress { get; set; }
        [Required(ErrorMessage = "*")]
        public string ExistingPassword { get; set; }
        [Required(ErrorMessage = "*")]
        public string NewPassword { get; set; }
        [Required(ErrorMessage = "*")]
        [Compare("NewPassword", ErrorMessage = "Password does not match.")]
        public string ConfirmNewPassword { get; set; }
        public string Error { get; set; }
        public string SuccessMessage { get; set; }
    }

}
