using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Default Custom Form Step that is assigned: the form waits as an assignment of the chosen
    /// accounts or groups instead of being shown in the session.
    /// </summary>
    [AutoRegisterStep("Assign External Form", new[]{"Designer Entities", "Forms [Interaction]"}), Writable]
    public class DefaultAssignedCustomForm : DefaultCustomFormStep
    {
        public DefaultAssignedCustomForm()
        {
            this.FormAssignmentType = FormAssignmentType.Assigned;
        }
    }
}
