/*
 * Registers text merge elements under the Data, Text, Text Merges folder path and builds a run
 * step from a registration only when its attributes include the text merge type.
 */
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.Service.StepFactories {
	public sealed class TextMergeStepFactory : AbstractElementRegistrationFactory {
		internal TextMergeStepFactory(string rootFolderId) : base(rootFolderId, new ElementType[] { ElementType.TextMerge }) { }

		protected override string[] RootFolderName => new string[] { "Data", "Text", "Text Merges" };

		protected override IStep CreateStep(ElementRegistration registration, string stepId) {
			// A registration without the TextMerge type yields null.
			if (!registration.ElementAttribute.Contains(ElementType.TextMerge)) {
				return null;
			}
			return new RunTextMergeFlowStep(registration);
		}
	}
}
