namespace RalroRel.Models.Account
{
    /// <summary>
    /// Base model for supporting the forgotten password model
    /// </summary>
    public class ForgotPasswordBaseModel
    {
        /// <summary>
        /// Error message to show
        /// </summary>
        public string Error { get; set; }
    }

    /// <summary>
    /// Model implementing the starting page for the forgot password page
    /// </summary>
    public class ForgotPasswordInitialModel : ForgotPasswordBaseModel
    {
        /// <summary>
        /// Option for resetting the password
        /// </summary>
        public const string RESET_PASSWORD = "Reset the password";
        /// <summary>
        /// Option for security question
        /// </summary>
        public const string SECURITY_QUESTION = "Answer Security Question";
        /// <summary>
        /// Default constructor
        /// </summary>
        public ForgotPasswordInitialModel()
        {
        }

        /// <summary>
        /// User Name of the account
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage ="Email is Required")]
        [System.ComponentModel.DataAnnotations.Display(Name="Email:")]
        public string UserName { get; set; }

        /// <summary>
        /// Message to show
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Options to available for forgetting
        /// </summary>
        public string[] AssistanceOption
        {
            // A new two-element array is returned on each get, in the order reset first, then
            // security question.
            get
            {
                // Changing this order or these values also changes the options shown and the
                // strings that SelectedAssistanceOption is compared with.
                return new[] { RESET_PASSWORD, SECURITY_QUESTION };
            }
        }
        /// <summary>
        /// The selected assistance option
        /// </summary>
        public string SelectedAssistanceOption { get; set; }
    }
}
