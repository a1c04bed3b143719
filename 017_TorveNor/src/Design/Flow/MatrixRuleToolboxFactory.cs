/*
 * Supplies matrix-rule steps for the flow designer toolbox. The base factory is limited to
 * MatrixRule registrations under a fixed folder path, and each registration that matches becomes a
 * step that runs that rule.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.Service.StepFactories;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow
{
    public class MatrixRuleToolboxFactory : AbstractElementRegistrationFactory
    {
        public MatrixRuleToolboxFactory(string rootFolderId)
            : base(rootFolderId, new ElementType[] { ElementType.MatrixRule })
        {

        }

        protected override string[] RootFolderName
        {
            get
            {
                return new string[] { "Designer Entities", "Matrix Rules" };
            }
        }

        protected override IStep CreateStep(ElementRegistration registration, string stepId)
        {
            // A registration without the MatrixRule element type returns null, so no step is
            // produced for it.
            if (!registration.ElementAttribute.Contains(ElementType.MatrixRule))
                return null;

            return new CoreSteps.RunMatrixRuleStep(registration);
        }
    }
}
