/*
 * Configures a form tile, which is not user settable, and adds tile-specific inputs.
 * ProcessInputDeclaration declares "CURRENT FOLDERID", "Business Metrics" and, when the
 * registration's extension data listens to a date range, "ForDates". ProcessInputValues supplies
 * values under the same names at run time, so the two must stay in step. Both methods then defer
 * to DefaultFormBehavior, which adds flow data to the declaration and sorts it.
 */
#nullable disable
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ComponentData
{
  public class TileFormBehavior : DefaultFormBehavior
  {
    /// <summary>
    /// Same text as the folder input name declared and supplied below.
    /// </summary>
    public const string CURRENT_FOLDERID = "CURRENT FOLDERID";

    public override string Name => "Form Tile";

    public override DataDescription[] ProcessInputDeclaration(
      FormSurface surface,
      DataDescription[] inputData)
    {
      List<DataDescription> inputData1 = new List<DataDescription>(inputData ?? new DataDescription[0]);
       ElementRegistration internal1 = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), surface.RegistrationId, false);
      if (internal1 != null && internal1.ExtensionData != null)
      {
        // "ForDates" is declared only when the registration exists and its extension data is
        // FormInputModelExtensionData with ListenDateRange set.
        if(internal1.ExtensionData is FormInputModelExtensionData inputModelExtensionData && inputModelExtensionData.ListenDateRange)
                    inputData1.Add(new DataDescription(typeof(ReportDateRange), "ForDates"));
      }

      inputData1.AddRange((IEnumerable<DataDescription>) new DataDescription[2]
      {
        new DataDescription(typeof (string), "CURRENT FOLDERID"),
        new DataDescription(typeof (BusinessMetricCategory), "Business Metrics")
      });
      return base.ProcessInputDeclaration(surface, inputData1.ToArray());
    }

    public override DataPair[] ProcessInputValues(
      FormSessionInfo surface,
      DataPair[] data)
    {
      // The folder id is null unless the current instruction is a StandAloneFormInstruction, but
      // the folder pair is added either way; a new BusinessMetricCategory is supplied on each
      // call.
      StandAloneFormInstruction currentInstruction = surface.CurrentInstruction as StandAloneFormInstruction;
      string folderId = (string) null;
      if (currentInstruction != null)
        folderId = currentInstruction.ExecutionData.CurrentFolderId;
      List<DataPair> inputValues = new List<DataPair>(data ?? new DataPair[0]);
      inputValues.AddRange((IEnumerable<DataPair>) new DataPair[2]
      {
        new DataPair("Business Metrics", (object) new BusinessMetricCategory()),
        new DataPair("CURRENT FOLDERID", (object) folderId)
      });
      ElementRegistration internal1 = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), surface.FormId, false);
      if (internal1 != null && internal1.ExtensionData != null)
      {
        // A date range is added only when the form listens to date ranges, the instruction has a
        // page context id and the page has a "*.DateRange" parameter; otherwise a declared
        // "ForDates" gets no value.
        if(internal1.ExtensionData is FormInputModelExtensionData inputModelExtensionData && inputModelExtensionData.ListenDateRange && currentInstruction != null && !string.IsNullOrEmpty(currentInstruction.ExecutionData.PageContextid))
        {
            DataPair pageParameter = PageService.Instance.GetPageParameter(UserContextHolder.GetCurrent(), currentInstruction.ExecutionData.PageContextid, "*.DateRange");
            if (pageParameter != null)
                inputValues.Add(new DataPair("ForDates", pageParameter.OutputValue));
        }
      }
      return base.ProcessInputValues(surface, inputValues.ToArray());
    }

    public override bool IsUserSettable => false;
  }
}
