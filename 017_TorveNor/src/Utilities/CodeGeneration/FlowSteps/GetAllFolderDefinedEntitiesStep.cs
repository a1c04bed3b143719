using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	/// <summary>
	/// Folder-entity form of the generic get-all step, created for "getAll$" ids.
	/// </summary>
	[Writable]
	public class GetAllFolderDefinedEntitiesStep : GetAllDefinedEntitiesStep<FolderEntityDataStructure>
	{
		public GetAllFolderDefinedEntitiesStep(string definitionId)
			: base(definitionId)
		{
		}

		/// <summary>
		/// This constructor is only used by serialization and should not be used otherwise.
		/// </summary>
		public GetAllFolderDefinedEntitiesStep()
		{

		}

	}
}
