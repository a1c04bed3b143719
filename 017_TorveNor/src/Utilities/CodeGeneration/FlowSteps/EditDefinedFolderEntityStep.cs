/*
 * Binds EditDefinedEntityStep to FolderEntityDataStructure. Both constructors pass straight to the
 * base, so all behavior is inherited.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	[Writable]
	public class EditDefinedFolderEntityStep : EditDefinedEntityStep<FolderEntityDataStructure>
	{
		public EditDefinedFolderEntityStep(string definitionId)
			: base(definitionId)
		{

		}

		public EditDefinedFolderEntityStep()
			: base()
		{

		}
	}
}
