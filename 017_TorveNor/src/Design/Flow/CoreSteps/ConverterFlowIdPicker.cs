/*
 * Supplies the picker editor for choosing a converter flow, titled "Pick Converter Flow". All of
 * its behavior comes from the base registration picker, which the constructor configures.
 */
using System;
using TorveNor.Data.Messaging;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Open a picker for picking the converter flow.
    /// </summary>
    internal sealed class ConverterFlowIdPicker : ElementRegistrationPickerEditor
    {
        protected override string Title
        {
            get
            {
                return "Pick Converter Flow";
            }
        }

        /// <summary>
        /// Offers Flow and Sync elements, passes ConverterFlowBehavior as the behavior type, and
        /// enables every picker action.
        /// </summary>
        public ConverterFlowIdPicker()
            : base(new ElementType[]
                   {
                       ElementType.Flow,
                       ElementType.Sync
                   },
                typeof(ConverterFlowBehavior),
                PickerActions.All)
        {
        }
    }
}
