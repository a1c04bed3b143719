using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;

namespace RalroRel.Helpers
{
    /// <summary>
    /// Looks up the types of a form's input data for the current user.
    /// </summary>
    public class FormHelper
    {
        private readonly ContextHolder contextHolder;
        private readonly DataStructureService dataStructureService;

        public FormHelper(ContextHolder contextHolder, DataStructureService dataStructureService)
        {
            this.contextHolder = contextHolder;
            this.dataStructureService = dataStructureService;
        }

        /// <summary>
        /// Looks up a type by its full name through the data structure service.
        /// </summary>
        public DecisionsType GetDecistiontype(string typeId)
        {
            return dataStructureService.GetDecisionsTypeByFullName(contextHolder.GetCurrentUserContext(), typeId);
        }

        public DataDescription GetDataDescription(FormInputDataDescription formInputDataDescription)
        {
            // Both a missing description and an unknown type produce an empty DataDescription
            // instead of null.
            if (formInputDataDescription == null) return new DataDescription();
            DecisionsType decType = GetDecistiontype(formInputDataDescription.TypeId);
            if (decType == null) return new DataDescription();
            return new DataDescription(decType, formInputDataDescription.Name, formInputDataDescription.IsList, formInputDataDescription.CanBeNull, false);
        }
    }
}
