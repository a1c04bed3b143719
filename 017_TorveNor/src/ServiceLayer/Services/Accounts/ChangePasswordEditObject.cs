/*
 * Checks a password change through GetValidationIssues, which runs three independent checks and
 * returns every issue found, each tied by its last argument to the property it concerns. The
 * current password is checked against the account found by email. The new password is checked
 * against the service's password rules. The confirmation must match the new password exactly. The
 * email address is fixed by the constructor and can't be edited.
 */
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    /// <summary>
    /// Form for an account changing its own password: the current password is checked against
    /// the account, and the new one against the password rules of the portal settings.
    /// </summary>
    [ValidationRules]
    public class ChangePasswordEditObject : IValidationSource
    {
        /// <summary>
        /// Set only by the constructor; the EmailAddress setter ignores what it is given.
        /// </summary>
        private string emailAddress;

        public ChangePasswordEditObject(string emailAddress)
        {
            this.emailAddress = emailAddress;
        }

        [PropertyClassification(new string[] { "Change Password" }, "Email Address", 0)]
        [ReadonlyEditor]
        public string EmailAddress
        {
            get { return emailAddress; }
            // The setter is empty, so any value an editor writes back is dropped and the
            // constructor's address stays.
            set { }
        }

        [PropertyClassification(new string[] { "Change Password" }, "Current Password", 1)]
        [RequiredProperty("Current Password is Required Field")]
        [PasswordText]
        public string CurrentPassword { get; set; }

        [PropertyClassification(new string[] { "Change Password" }, "New Password", 2)]
        [RequiredProperty("New Password is Required Field")]
        [PasswordText]
        public string NewPassword { get; set; }

        [PropertyClassification(new string[] { "Change Password" }, "Confirm Password", 3)]
        [RequiredProperty("Confirm Password is Required Field")]
        [PasswordText]
        public string ConfirmPassword { get; set; }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // An empty current password is left to the RequiredProperty check; the account is
            // looked up only when there is something to compare.
            if (!string.IsNullOrEmpty(CurrentPassword))
            {
                Account account = AccountService.GetByEmail(emailAddress);
                // An unknown email gives the same message as a wrong password.
                if (account == null || !account.CheckPassword(CurrentPassword))
                {
                    issues.Add(new ValidationIssue(this, "Current Password is not correct", "Current Password is not correct", BreakLevel.Fatal, "CurrentPassword"));
                }
            }

            if (!string.IsNullOrEmpty(NewPassword) && !AccountService.Instance.IsValidPassword(NewPassword))
            {
                issues.Add(new ValidationIssue(this, "New Password does not meet the password rules", "New Password does not meet the password rules", BreakLevel.Fatal, "NewPassword"));
            }

            // Ordinal comparison: two nulls match, but null against "" doesn't, and case counts.
            if (!string.Equals(NewPassword, ConfirmPassword))
            {
                issues.Add(new ValidationIssue(this, "Confirm Password does not match!", "Confirm Password does not match!", BreakLevel.Fatal, "ConfirmPassword"));
            }
            return issues.ToArray();
        }
    }
}
