/*
 * Form model for the forgot-password step that shows the security question, requires an answer and
 * also carries the username.
 */
using System.ComponentModel.DataAnnotations;

namespace RalroRel.Models.Account
{
    public class ForgotPasswordShowSecurityQuestionModel : ForgotPasswordBaseModel
    {
        [Display(Name = "Security Question:")]
        public string SecurityQuestion { get; set; }
        [Required(ErrorMessage = "Security Answer is required.")]
        [Display(Name = "Security Answer:")]
        public string SecurityAnswer { get; set; }
        public string Username { get; set; }
    }
      
}
