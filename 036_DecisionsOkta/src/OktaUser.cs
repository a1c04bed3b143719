/*
 * Flow-facing copy of an Okta SDK user. Fields assigned by the server (id, timestamps, status) sit
 * in private backing fields exposed by getters only. They are filled by the internal constructor
 * from an SDK user, or restored from storage through WritableValue. Profile and Credentials are
 * settable, so flows can build or edit them. ConvertToSdkType turns the object back into an SDK
 * user for create and update calls.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Linq;

namespace Decisions.Okta
{
    [Writable]
    public class OktaUser
    {
        [WritableValue]
        private String id;
        [WritableValue]
        private DateTime activated;
        [WritableValue]
        private DateTime created;
        [WritableValue]
        private DateTime lastLogin;
        [WritableValue]
        private DateTime lastUpdated;
        [WritableValue]
        private DateTime passwordChanged;
        [WritableValue]
        private DateTime statusChanged;
        [WritableValue]
        private String status;
        [WritableValue]
        private String transitioningToStatus;

        /// <summary>
        /// Null on users built with the parameterless constructor; VerifyUserHasId rejects those,
        /// so only users read from Okta work with Id-based calls.
        /// </summary>
        public String Id { get{ return id;} }
        [WritableValue]
        public OktaUserProfile Profile { get; set; }
        public DateTime Activated { get { return activated; } }
        public DateTime Created { get { 
                
                return created;
        
        } }
        public DateTime LastLogin { get { return lastLogin; } }
        public DateTime LastUpdated { get { return lastUpdated; } }
        public DateTime PasswordChanged { get { return passwordChanged; } }
        public DateTime StatusChanged { get { return statusChanged; } }
        public String Status{ get { return status; } }
        public String TransitioningToStatus { get { return transitioningToStatus; } }
        [WritableValue]
        public OktaLoginCredentials Credentials { get; set; }

        /// <summary>
        /// Leaves id and status null and every timestamp at DateTime.MinValue; used when a flow
        /// creates user data from scratch.
        /// </summary>
        public OktaUser() { }

        internal OktaUser(global::Okta.Core.Models.User sdkUser)
        {
            id = sdkUser.Id;
            activated = (DateTime)sdkUser.Activated;
            created = (DateTime)sdkUser.Created;
            lastLogin = (DateTime)sdkUser.LastLogin;
            lastUpdated = (DateTime)sdkUser.LastUpdated;
            passwordChanged = (DateTime)sdkUser.PasswordChanged;
            statusChanged = (DateTime)sdkUser.StatusChanged;
            status = sdkUser.Status;
            transitioningToStatus = sdkUser.TransitioningToStatus;
            this.Profile = new OktaUserProfile()
            {
                Email = sdkUser.Profile.Email,
                FirstName = sdkUser.Profile.FirstName,
                LastName = sdkUser.Profile.LastName,
                Login = sdkUser.Profile.Login,
                MobilePhone = sdkUser.Profile.MobilePhone,
                SecondaryEmail = sdkUser.Profile.SecondaryEmail,
                CustomAttributes = (from propName in sdkUser.Profile.GetUnmappedPropertyNames()
                    select new CustomAttribute()
                    {
                        Name = propName,
                        Value = sdkUser.Profile.GetProperty(propName)
                    }).ToArray()
            };
            // Copies the password value, recovery question and recovery answer from the SDK
            // credentials into the flow-side object.
            this.Credentials = new OktaLoginCredentials()
            {
                Password = sdkUser.Credentials.Password.Value,
                RecoveryAnswer = sdkUser.Credentials.RecoveryQuestion.Answer,
                RecoveryQuestion = sdkUser.Credentials.RecoveryQuestion.Question
            };
        }

        internal global::Okta.Core.Models.User ConvertToSdkType()
        {
            global::Okta.Core.Models.User convertedUser = new global::Okta.Core.Models.User();
            convertedUser.Id = this.Id;
            // Sends every timestamp back as it is, so a user made with the parameterless
            // constructor sends DateTime.MinValue values.
            convertedUser.Activated = this.Activated;
            convertedUser.Created = this.Created;
            convertedUser.LastLogin = this.LastLogin;
            convertedUser.LastUpdated = this.LastUpdated;
            convertedUser.PasswordChanged = this.PasswordChanged;
            convertedUser.StatusChanged = this.StatusChanged;
            convertedUser.Status = this.Status;
            convertedUser.TransitioningToStatus = this.TransitioningToStatus;
            // A null Profile or Credentials stays null in the SDK object rather than becoming an
            // empty one.
            convertedUser.Profile = Profile?.ConvertToSdkType();
            convertedUser.Credentials = Credentials?.ConvertToSdkType();
            return convertedUser;
        }
    }
}
