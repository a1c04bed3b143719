/*
 * Editable, flow-side version of an Okta user profile. ConvertToSdkType copies the six named
 * fields into an SDK UserProfile. It then writes each custom attribute as a dynamic property, so
 * attributes built in flows reach Okta on create and update.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using Okta.Core.Models;
using System;

namespace Decisions.Okta
{
    [Writable]
    /// <summary>
    /// Intermediate OktaUserProfile class that is converted into the standard Okta UserProfile class by the API methods.
    /// </summary>
    public class OktaUserProfile
    {
        [WritableValue]
        public String Email { get; set; }
        [WritableValue]
        public String FirstName { get; set; }
        [WritableValue]
        public String LastName { get; set; }
        [WritableValue]
        public String Login { get; set; }
        [WritableValue]
        public String MobilePhone { get; set; }
        [WritableValue]
        public String SecondaryEmail { get; set; }
        [WritableValue]
        public CustomAttribute[] CustomAttributes { get; set; }

        internal UserProfile ConvertToSdkType()
        {
            UserProfile newProfile = new UserProfile()
            {
                Email = this.Email,
                FirstName = this.FirstName,
                LastName = this.LastName,
                Login = this.Login,
                MobilePhone = this.MobilePhone,
                SecondaryEmail = this.SecondaryEmail
            };
            // A null array adds no extra properties; only the named fields are set.
            if (CustomAttributes != null)
            {
                foreach (CustomAttribute customAttr in CustomAttributes)
                {
                    // The attribute name is used as the property key as given, with no check
                    // against the named fields.
                    newProfile.SetProperty(customAttr.Name, customAttr.Value);
                }
            }
            return newProfile;
        }
    }
}
