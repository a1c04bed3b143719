
/*
 * Carries a reset token key, a new password and an error text.
 */
namespace ZalvoVia.MVC.Host.Models.Account {
    public class ResetPasswordModel {
        public string TokenKey { get; set; }
        public string NewPassword { get; set; }
        public string Error { get; set; }

        public ResetPasswordModel() { }
    }
}
