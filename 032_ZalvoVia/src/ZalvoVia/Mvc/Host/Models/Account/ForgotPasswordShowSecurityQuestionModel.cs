/*
 * Forgot-password form model that shows a security question and requires an answer. The username
 * travels with it.
 */
using System.ComponentModel.DataAnnotations;

namespace ZalvoVia.MVC.Host.Models.Account {
    public class ForgotPasswordShowSecurityQuestionModel : ForgotPasswordModelBase {
        public ForgotPasswordShowSecurityQuestionModel() : base() { }
        public ForgotPasswordShowSecurityQuestionModel(string themeFilePath) : base(themeFilePath) { }
        /// <summary>
        /// SecurityQuestion has no Required attribute, so only the answer must be posted for
        /// validation to pass.
        /// </summary>
        [Display( Name = "Security Question:" )]
        public string SecurityQuestion { get; set; }
        [Required]
        [Display( Name = "Security Answer:" )]
        public string SecurityAnswer { get; set; }

        public string Username { get; set; }
    }
}
