/*
 * Loads an account's three question and answer pairs into editable properties when it is built.
 * Each question is picked from a dropdown fed by Questions, which reads all security questions
 * again every time it is read. The form only reads the account; nothing in this class writes the
 * values back.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts.SecurityQuestions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    /// <summary>
    /// Form for the three security questions of an account and their answers, filled from what
    /// the account has stored; the questions are picked from the security questions folder.
    /// </summary>
    public class SecurityQuestionEditObject
    {
        public SecurityQuestionEditObject(string accountId)
        {
            // Looked up with a SystemUserContext, not the caller's, so the read doesn't depend on
            // the caller's rights.
            Account account = AccountService.Instance.GetByID(new SystemUserContext(), accountId);
            // When no account has this id, all six properties stay null and the form opens empty.
            if (account != null)
            {
                SecurityQuestion = account.SecurityQuestion;
                SecurityAnswer = account.SecurityAnswer;
                SecurityQuestion2 = account.SecurityQuestion2;
                SecurityAnswer2 = account.SecurityAnswer2;
                SecurityQuestion3 = account.SecurityQuestion3;
                SecurityAnswer3 = account.SecurityAnswer3;
            }
        }

        /// <summary>
        /// Hidden so it is not shown as a field itself; the three dropdowns reach it by name.
        /// </summary>
        [PropertyHidden]
        public string[] Questions
        {
            get { return SecurityQuestionData.GetAllSecurityQuestions(); }
        }

        [PropertyClassification(new string[] { "Security Question 1" }, "Question", 0)]
        [SelectStringEditor(nameof(Questions), SelectStringEditorType.DropdownList, true)]
        public string SecurityQuestion { get; set; }

        /// <summary>
        /// The answers have no PasswordText attribute, so unlike the questions' form partners in
        /// ChangePasswordEditObject they are edited as plain text.
        /// </summary>
        [PropertyClassification(new string[] { "Security Question 1" }, "Answer", 1)]
        public string SecurityAnswer { get; set; }

        [PropertyClassification(new string[] { "Security Question 2" }, "Question", 0)]
        [SelectStringEditor(nameof(Questions), SelectStringEditorType.DropdownList, true)]
        public string SecurityQuestion2 { get; set; }

        [PropertyClassification(new string[] { "Security Question 2" }, "Answer", 1)]
        public string SecurityAnswer2 { get; set; }

        [PropertyClassification(new string[] { "Security Question 3" }, "Question", 0)]
        [SelectStringEditor(nameof(Questions), SelectStringEditorType.DropdownList, true)]
        public string SecurityQuestion3 { get; set; }

        [PropertyClassification(new string[] { "Security Question 3" }, "Answer", 1)]
        public string SecurityAnswer3 { get; set; }
    }
}
