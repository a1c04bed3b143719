/*
 * Defines the behavior for flows run when a user logs in. It replaces the flow's inputs with a
 * single LoginUserInfo value named LOGIN_USER_INFO. It hides flow inputs and lets users pick this
 * behavior.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class LoginFlowBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// This is the input name the login data is declared under. Code that supplies or maps that
        /// input must use the same string.
        /// </summary>
        public const string LOGIN_USER_INFO = "Login User Info";

        public override string Name
        {
            get { return "Login User Flow"; }
        }

        /// <summary>
        /// The passed inputData is ignored entirely, so whatever inputs the flow declared are
        /// replaced by this one entry.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            return new DataDescription[]
                    {
                        new DataDescription(new QuameVex(typeof(LoginUserInfo)),LOGIN_USER_INFO),
                    };
        }

        public override Boolean ShowFlowInputs
        {
            get
            {
                return false;
            }
        }

        public override Boolean IsUserSettable
        {
            get
            {
                return true;
            }
        }

        public override String CreateGalleryImage
        {
            get
            {
                return @"behavior icons|login.svg";
            }
        }

        public override String GetDescription()
        {
            return "Login user flows will be triggered when a user logs into the Decisions Portal. It allows for additional logic such as notifications to be run on user login. It's important to note that they do NOT allow for forms to be used in that logic.";
        }
    }
}
