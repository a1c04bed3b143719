/*
 * Defines a primary create action for a new report. Its name, description and labels are passed to
 * the CreateElementAction base. The handler is named by an assembly-qualified type name looked up
 * from a short handler name.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public sealed class CreateReportViaWizardAction : CreateElementAction
    {
        public CreateReportViaWizardAction() : base("Create Report via Wizard", "Creates a new report using wizard", "Create Report", "New Report")
        {
            DisplayType = ActionDisplayType.Primary;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateReportViaWizardActionHandler");
        }
    }
}
