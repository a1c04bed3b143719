/*
 * Flow behavior for registrations linked to a form's outputs. It extends the flow's declared
 * inputs with every output field the linked form declares, across all its outcomes, and optionally
 * with a ReportDateRange named ForDates. It then hands the combined list to the base behavior.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Flow behavior that is used for registrations created from Form Output
    /// Form Output declaration should get fields from connected form
    /// </summary>
    public class FormOutputsFlowBehavior : DefaultFlowBehavior
    {
        public override string Name => "Form Tile Outputs Flow";
        public override string GetDescription()
        {
            return null;
        }
        public override bool IsUserSettable => false;
        
        /// <summary>
        /// Get input declaration from configured form
        /// </summary>
        /// <param name="flow"></param>
        /// <param name="inputData"></param>
        /// <returns>Data description for inputs</returns>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            var allDataDescription = new List<DataDescription>(inputData ?? new DataDescription[0]);

            var edata = flow.Source?.ExtensionData as FormInputModelExtensionData;
            DataDescription[] formData = null;
            if (edata != null && !string.IsNullOrEmpty(edata.FormId))
            {
                var source = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), edata.FormId, false);
                if (source != null)
                {
                    // SelectMany flattens each outcome's output data in order, so outcomes A(x, y)
                    // and B(z) add x, y and z. Names repeated across outcomes are all added.
                    formData = source.OutcomeData.SelectMany(s => s.OutputData).ToArray();
                    allDataDescription.AddRange(formData);
                }

                // Unlike the inputs behavior, this adds ForDates only when a form id is set,
                // whether or not the form was found.
                if (edata.ListenDateRange)
                {
                    allDataDescription.Add(new DataDescription(typeof(ReportDateRange), "ForDates"));
                }
            }
            
            return base.ProcessInputDeclaration(flow, allDataDescription.ToArray());
        }
    }
}
