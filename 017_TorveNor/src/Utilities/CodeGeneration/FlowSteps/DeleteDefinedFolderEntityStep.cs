/*
 * Binds DeleteDefinedEntityStep to FolderEntityDataStructure and passes the definition id straight
 * to the base. All behavior is inherited.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	[Writable]
	public class DeleteDefinedFolderEntityStep : DeleteDefinedEntityStep<FolderEntityDataStructure>
	{
		public DeleteDefinedFolderEntityStep(string definitionId)
			: base(definitionId)
		{

		}

		public DeleteDefinedFolderEntityStep()
			: base()
		{

		}
	}
}
