/*
 * Carries the reset token key, the chosen new password and any error message for a password reset.
 */
namespace RalroRel.Models.Account
{
    public class ResetPasswordModel
    {
        public string TokenKey { get; set; }
        public string NewPassword { get; set; }
        public string Error { get; set; }
    }
}
