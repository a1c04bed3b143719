/*
 * Flow behavior for registrations linked to a form. When ListenDateRange is set, it adds a
 * ReportDateRange input named ForDates and fills it at run time from the page's date range. Its
 * default outputs mirror the linked form's inputs under a single Done outcome, and depend on
 * FormId and on whether that form is found in configuration storage.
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
    /// Flow behavior that is used for registrations created from Form input
    /// Form Input declaration should get fields from connected form
    /// Last step should be connected to Done  
    /// </summary>
    public class FormInputsFlowBehavior : DefaultFlowBehavior
    {
        public override string Name => "Form Tile Inputs Flow";
        public override string GetDescription()
        {
            return null;
        }
        public override bool IsUserSettable => false;
        public override bool ConstrainFlowOutputs => true;

        /// <summary>
        /// Get input declaration from configured form
        /// </summary>
        /// <param name="flow"></param>
        /// <param name="inputData"></param>
        /// <returns>Data description for Inputs</returns>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            // Copies the declared inputs so that ForDates can be appended without changing the
            // caller's array; a null array becomes an empty list.
            var allDataDescription = new List<DataDescription>(inputData ?? new DataDescription[0]);

            var edata = flow.Source?.ExtensionData as FormInputModelExtensionData;
            if (edata != null && edata.ListenDateRange)
                allDataDescription.Add(new DataDescription(typeof(ReportDateRange), "ForDates"));

            return base.ProcessInputDeclaration(flow, allDataDescription.ToArray());
        }

        /// <summary>
        /// Get values from passed Inputs
        /// </summary>
        /// <param name="flow"></param>
        /// <param name="data">Data</param>
        public override void ProcessInputValues(Flow flow, FlowStateData data)
        {
            var edata = flow.Source.ExtensionData as FormInputModelExtensionData;
            if (edata != null && edata.ListenDateRange)
            {
                // The page context id arrives as an input pair named PageContextId. Without a
                // non-empty string value, no page parameter is looked up and ForDates is not
                // added.
                var deviceId = data.ToDataPairs().FirstOrDefault(s => s.Name == "PageContextId");
                if (deviceId != null && !string.IsNullOrEmpty(deviceId.OutputValue as string))
                {
                    // Asks the page service for the parameter matching *.DateRange on that page.
                    // ForDates is added to data before base.ProcessInputValues runs, so the base
                    // call receives it.
                    var res = PageService.Instance.GetPageParameter(UserContextHolder.GetCurrent(), deviceId.OutputValue.ToString(), "*.DateRange");
                    if (res != null)
                    {
                        data.Add(new KeyValuePairDataStructure("ForDates", res.OutputValue));
                    }
                }
            }
            
            base.ProcessInputValues(flow, data);
        }

        public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
        {
            var edata = f.Source?.ExtensionData as FormInputModelExtensionData;
            // Without a form id there are no default outputs at all (null). This differs from the
            // single empty Done outcome returned when a form id is set but the form is not found.
            if (edata == null || string.IsNullOrEmpty(edata.FormId))
                return null;

            var source = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), edata.FormId, false);
            if (source != null)
            {
                // The form's inputs become this flow's Done outputs, minus the one named CURRENT
                // FOLDERID; a form with inputs X, CURRENT FOLDERID and Y gives Done(X, Y).
                return new[] 
                {
                    new OutcomeScenarioData("Done", 
                    (source.InputData ?? new DataDescription[0])
                    .Where(s => s.Name != "CURRENT FOLDERID")
                    .ToArray())
                };
            }                

            return new[]
            {
                new OutcomeScenarioData("Done")
            };
        }

    }
}
