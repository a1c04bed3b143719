/*
 * Form model for the forgot-password step that sets a new password; both password fields are
 * required and a confirmation that differs fails validation.
 */
using System.ComponentModel.DataAnnotations;

namespace RalroRel.Models.Account
{

    public class ForgotPasswordChoosePasswordModel : ForgotPasswordBaseModel
    {
        [Required]
        public string Password { get; set; }
        [Required]
        [Compare("Password", ErrorMessage = "Passwords must match")]
        public string ConfirmPassword { get; set; }
        public string SecurityAnswer { get; set; }
        public string Username { get; set; }
    }

}
