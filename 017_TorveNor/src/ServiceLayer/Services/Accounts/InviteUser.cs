/*
 * Holds what is entered to invite a new user: email, names, phone, password choice and group
 * membership, laid out in three editor categories. Writing Member resolves each group name through
 * GroupService under the current user context and stores the resulting Group objects in Groups.
 * Reading Member maps Groups back to their names, so the names seen are whatever the resolved
 * groups report. GetValidationIssues gathers every problem it finds rather than stopping at the
 * first. It checks that the email is unused and well formed. When no password is generated, it
 * also checks that one is given and meets the portal's rules.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

#endregion

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [CategoryClassification(0, new[] { "User Information" })]
    [CategoryClassification(1, new[] { "Select Group(s)" })]
    [CategoryClassification(2, new[] { "Email Content" })]

    [ValidationRules]
    [DataContract]
    public class InviteUser : IValidationSource
    {
        private string email;

        [DataMember]
        [PropertyClassification(new[] { "User Information" }, "Email", 0)]
        [RequiredProperty("Email is Required")]
        public string Email
        {
            get { return this.email; }
            set { this.email = value; }
        }

        private string firstName;

        [DataMember]
        [PropertyClassification(new[] { "User Information" }, "First Name", 1)]
        [RequiredProperty("First Name is Required")]
        public string FirstName
        {
            get { return this.firstName; }
            set { this.firstName = value; }
        }

        private string lastName;

        [DataMember]
        [PropertyClassification(new[] { "User Information" }, "Last Name", 2)]
        [RequiredProperty("Last Name is Required")]
        public string LastName
        {
            get { return this.lastName; }
            set { this.lastName = value; }
        }

        private Phone phone;
        [DataMember]
        [PropertyClassification(new[] { "User Information" }, "Phone Number", 3)]
        public Phone Phone
        {
            get { return this.phone; }
            set { this.phone = value; }
        }

        private bool generatePassword;
        [DataMember]
        [PropertyClassification(new[] { "User Information" }, "Generate Password", 4)]
        public bool GeneratePassword
        {
            get { return this.generatePassword; }
            set { this.generatePassword = value; }
        }

        private String password;
        [DataMember]
        [PropertyClassification(new[] { "User Information" }, "Password", 5)]
        [PasswordText]
        [PropertyHiddenByValue("GeneratePassword", true, true)]
        public String Password
        {
            get { return this.password; }
            set { this.password = value; }
        }

        private string[] member;

        [DataMember]
        [PropertyClassification(new[] { "Select Group(s)" }, "Member Of", 0)]
        [SelectGroupsEditor]
        public string[] Member
        {
            // Member has no storage of its own. It reads through Groups and returns an empty array
            // while Groups is null.
            get
            {
                return this.Groups != null ? this.Groups.Select(s => s.EntityName).ToArray() : new string[0];
            }
            set { this.SetGroupNames(value); }
        }

        // A null array leaves Groups as it was. An empty array sets Groups to an empty array.
        // Names are looked up one by one in input order, and a duplicate name is looked up and
        // added again.
        private void SetGroupNames(string[] value)
        {
            if (value != null)
            {
                var groupList = new List<Group>();
                foreach (string groupName in value)
                {
                    var group = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), groupName);
                    groupList.Add(group);
                }

                this.Groups = groupList.ToArray();
            }
        }

        // This holds the groups resolved from Member. It is hidden from the editor and left out of
        // descriptions, so users change it only through Member.
        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public Group[] Groups { get; set; }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            PortalSettings portalSettings = PortalSettings.GetSettings();

            // The account lookup runs under a system context instead of the inviting user's
            // context.
            if (AccountService.ExistsByEmail(new SystemUserContext(), this.Email))
            {
                issues.Add(new ValidationIssue(this, "An account with this email already exists.", null, BreakLevel.Fatal, "Email"));     
            }

            // This runs even when the duplicate check above has already added an issue, so one
            // email can carry two Fatal issues.
            if (!StringUtils.ValidateEmailAddress(this.Email))
            {
                issues.Add(new ValidationIssue(this, "Email is invalid", null, BreakLevel.Fatal, "Email"));     
            }

            // The password rules apply only when a password was typed and generation is off. With
            // MinPasswordChars 8, "abc1" gets the length issue, and more issues are added if other
            // rules are enabled.
            if (!string.IsNullOrEmpty(Password) && GeneratePassword == false)
            {
                if (Password.Length < portalSettings.MinPasswordChars)
                {
                    issues.Add(new ValidationIssue(this, $"Password must be at least {portalSettings.MinPasswordChars} characters", null, BreakLevel.Fatal, "Password"));
                }

                if (portalSettings.IsUpperLowerCase)
                {
                    // Both cases must be present, so "abcdef" and "ABCDEF" each fail.
                    if (!Password.Any(char.IsUpper) || !Password.Any(char.IsLower))
                    {
                        issues.Add(new ValidationIssue(this, "Password must contain upper and lower cased letters", null, BreakLevel.Fatal, "Password"));
                    }
                }

                if (portalSettings.IsNumber && !Password.Any(char.IsNumber))
                {
                    issues.Add(new ValidationIssue(this, "Password must contain at least 1 number", null, BreakLevel.Fatal, "Password"));
                }

                // One character that is neither letter nor digit satisfies this rule. "Abc1!"
                // passes and "Abc12" fails.
                if (portalSettings.IsSymbole && Password.All(char.IsLetterOrDigit))
                {
                    issues.Add(new ValidationIssue(this, "Password must contain at least 1 special character", null, BreakLevel.Fatal, "Password"));
                }
            }

            // An empty password with generation off gets only this issue, because the rule block
            // above was skipped.
            if (string.IsNullOrEmpty(Password) && GeneratePassword == false)
            {
                issues.Add(new ValidationIssue(this, "Password is required", null, BreakLevel.Fatal, "Password"));
            }

            return issues.ToArray();
        }
    }
}
