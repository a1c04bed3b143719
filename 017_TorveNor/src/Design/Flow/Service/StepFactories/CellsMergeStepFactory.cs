/*
 * Builds RunCellsMergeFlowStep instances from CellsMerge element registrations found under the
 * root folder it is given, and groups them under the Text Merges folder name.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow.Service.StepFactories
{
	public sealed class CellsMergeStepFactory : AbstractElementRegistrationFactory
	{
        internal CellsMergeStepFactory(string rootFolderId) : base(rootFolderId, new ElementType[] { ElementType.CellsMerge }) { }

        protected override String[] RootFolderName
        {
            get
            {
                return new string[] { "Text Merges" };
            }
        }

        protected override IStep CreateStep(ElementRegistration registration, string stepId)
        {
            // A registration without the CellsMerge type yields null instead of a step.
            if (registration.ElementAttribute.Contains(ElementType.CellsMerge) == false)
                return null;

            return new RunCellsMergeFlowStep(registration);
        }
    }
}
