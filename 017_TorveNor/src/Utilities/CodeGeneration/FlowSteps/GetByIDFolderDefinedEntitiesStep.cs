using TorveNor.Design.DataStructure;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	/// <summary>
	/// Folder-entity form of the generic get-by-id step, created for "getById$" ids.
	/// </summary>
	public class GetByIDFolderDefinedEntitiesStep : GetByIdDefinedEntityStep<FolderEntityDataStructure>
	{
		public GetByIDFolderDefinedEntitiesStep(string definitionId)
			: base(definitionId)
		{

		}

		/// <summary>
		/// This constructor is only used by serialization and should not be used otherwise.
		/// </summary>
		public GetByIDFolderDefinedEntitiesStep()
		{

		}
	}
}
