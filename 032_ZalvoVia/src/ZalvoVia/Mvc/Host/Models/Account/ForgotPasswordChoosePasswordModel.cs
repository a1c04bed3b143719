/*
 * Forgot-password form model for choosing a new password, which also carries the username and the
 * security answer.
 */
using System.ComponentModel.DataAnnotations;

namespace ZalvoVia.MVC.Host.Models.Account {
    public class ForgotPasswordChoosePasswordModel : ForgotPasswordModelBase {
        public ForgotPasswordChoosePasswordModel() : base() { }
        public ForgotPasswordChoosePasswordModel(string themeFilePath) : base(themeFilePath) { }
        [Required]
        public string Password { get; set; }
        /// <summary>
        /// Validation fails unless ConfirmPassword exactly equals Password, and then shows the
        /// given message.
        /// </summary>
        [Required]
        [Compare( "Password", ErrorMessage = "Passwords must match" )]
        public string ConfirmPassword { get; set; }
        public string SecurityAnswer { get; set; }
        public string Username { get; set; }
    }
}
