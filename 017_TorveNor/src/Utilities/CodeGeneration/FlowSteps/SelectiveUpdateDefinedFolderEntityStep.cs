/*
 * Binds SelectiveUpdateDefinedEntityStep to FolderEntityDataStructure and passes the definition id
 * straight to the base. All behavior is inherited.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	[Writable]
	public class SelectiveUpdateDefinedFolderEntityStep : SelectiveUpdateDefinedEntityStep<FolderEntityDataStructure>
	{
		public SelectiveUpdateDefinedFolderEntityStep(string definitionId)
			: base(definitionId)
		{

		}

		public SelectiveUpdateDefinedFolderEntityStep()
			: base()
		{

		}
	}
}
