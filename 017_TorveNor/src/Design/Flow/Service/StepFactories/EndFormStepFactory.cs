/*
 * Lists element registrations of type EndForm under "Designer Entities" > "Forms [End]". Each
 * registration the base class passes to CreateStep is wrapped in an EndFormWrapperStep.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    sealed class EndFormStepFactory : AbstractElementRegistrationFactory
    {
        string rootFolderId;
        internal EndFormStepFactory(string rootFolderId) : base(rootFolderId, new ElementType[]{ElementType.EndForm})
        {
            this.rootFolderId = rootFolderId;
        }

        protected override string[] RootFolderName
        {
            get
            {
                return new string[]{"Designer Entities","Forms [End]"};
            }
        }

        protected override IStep CreateStep(ElementRegistration registration, string stepId)
        {
            // A registration whose attribute list lacks EndForm yields null rather than a step of
            // the wrong kind.
            if(!registration.ElementAttribute.Contains(ElementType.EndForm))
            {
                return null;
            }

            return new EndFormWrapperStep(registration);
        }
    }
}
