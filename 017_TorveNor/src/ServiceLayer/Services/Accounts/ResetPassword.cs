/*
 * Password reset form whose validation checks the new password against portal settings and checks
 * that the confirmation matches. Length, case, symbol and digit rules apply only when settings
 * enable them, and every failure is collected rather than stopping at the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System.Text.RegularExpressions;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [ValidationRules]
    public class ResetPassword : IValidationSource
    {
        [PropertyClassification(new string[] { "Required Information" }, "Reset Password", 0)]
        [RequiredProperty("Reset Password is Required Field")]
        [PasswordText]
        public string NewPassword
        {
            get
            {
                return newpassword;
            }
            set
            {
                newpassword = value;
            }
        }

        [PropertyClassification(new string[] { "Required Information" }, "Confirm Password", 1)]
        [RequiredProperty("Confirm Password is Required Field")]
        [PasswordText]
        public string ConfirmPassword
        {
            get
            {
                return confirmpassword;
            }
            set
            {
                confirmpassword = value;
            }
        }

        private string newpassword = null;
        private string confirmpassword = null;

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Settings are read on each validation call, so changes to the portal policy apply at
            // once.
            PortalSettings portalsetting = ModuleSettingsAccessor<PortalSettings>.GetSettings();

            // An empty password skips the length rule; with MinPasswordChars 8, "abc12" (length 5)
            // adds a fatal issue.
            if (!string.IsNullOrEmpty(NewPassword) && NewPassword.Length < portalsetting.MinPasswordChars)
            {
                issues.Add(new ValidationIssue(this, "New Password must be at least " + portalsetting.MinPasswordChars + " characters", "New Password must be at least ", BreakLevel.Fatal, "NewPassword"));
            }

            if (portalsetting.IsUpperLowerCase == true)
            {
                // An empty password fails this rule whenever it is enabled; "abc1" fails for
                // lacking A to Z, "aB" passes.
                if (string.IsNullOrEmpty(NewPassword) || !(Regex.IsMatch(NewPassword, @"[a-z]") && Regex.IsMatch(NewPassword, @"[A-Z]")))
                {
                    issues.Add(new ValidationIssue(this, "New Password must contain Upper and Lower case", "New Password must contain Upper and Lower case", BreakLevel.Fatal, "NewPassword"));
                }
            }
            if (portalsetting.IsSymbole == true)
            {
                // Any of !@#%&, an asterisk, or a character char.IsSymbol accepts (such as $ or +)
                // satisfies this rule; punctuation like - or _ does not.
                if (string.IsNullOrEmpty(NewPassword) || !(Regex.IsMatch(NewPassword, @"!|@|#|%|&") || NewPassword.Contains("*") || NewPassword.Any((c) => char.IsSymbol(c))))
                {
                    issues.Add(new ValidationIssue(this, "New Password must contain Symbol", "New Password must contain Symbol", BreakLevel.Fatal, "NewPassword"));
                }
            }
            if (portalsetting.IsNumber == true)
            {
                // Only ASCII digits 0 to 9 count here.
                if (string.IsNullOrEmpty(NewPassword) || !Regex.IsMatch(NewPassword, @"[0-9]"))
                {
                    issues.Add(new ValidationIssue(this, "New Password must contain Number", "New Password must contain Number", BreakLevel.Fatal, "NewPassword"));
                }

            }
            // Ordinal, case-sensitive comparison; two nulls count as equal, so an empty form
            // produces no mismatch issue.
            if (!string.Equals(NewPassword, ConfirmPassword))
            {
                issues.Add(new ValidationIssue(this, "Reset Password does not match!", "Reset Password does not match!", BreakLevel.Fatal, "ConfirmPassword"));
            }
            // All issues are BreakLevel.Fatal, each tied to the property it concerns; an empty
            // array means the reset passed validation.
            return issues.ToArray();
        }
    }
}
