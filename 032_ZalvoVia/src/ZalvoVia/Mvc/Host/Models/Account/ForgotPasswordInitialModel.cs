/*
 * First forgot-password form model: it holds a required username and a choice between the two
 * assistance options defined as constants.
 */
using System.ComponentModel.DataAnnotations;

namespace ZalvoVia.MVC.Host.Models.Account {
    public class ForgotPasswordInitialModel : ForgotPasswordModelBase {
        public const string RESET_PASSWORD = "Reset the password";
        public const string SECURITY_QUESTION = "Answer Security Question";

        public ForgotPasswordInitialModel() : base() { }
        public ForgotPasswordInitialModel(string themeFilePath) : base(themeFilePath) { }
        [Required]
        [Display( Name = "Username:" )]
        public string Username { get; set; }
        /// <summary>
        /// Builds a new two-element array on every read, with reset first and security question
        /// second. SelectedAssistanceOption is a free string that nothing here checks against these
        /// values.
        /// </summary>
        public string[] AssistanceOption {
            get {
                return new[] { RESET_PASSWORD, SECURITY_QUESTION };
            }
        }
        public string SelectedAssistanceOption { get; set; }
    }
}
