/*
 * Narrows the defined-data-structure base to folder-entity definitions, so DataStructure is typed
 * as FolderEntityDataStructure for steps that work with entities kept in folders.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;

using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public abstract class BaseDefinedFolderEntityStep : BaseDefinedDataStructureStep<FolderEntityDataStructure>
    {

        public BaseDefinedFolderEntityStep()
        {
        }

        public BaseDefinedFolderEntityStep(string definitionId) : base(definitionId)
        {
            this._definitionID = definitionId;
        }
    }
}
