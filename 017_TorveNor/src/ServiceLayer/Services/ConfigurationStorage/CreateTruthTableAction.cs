/*
 * Defines an action that creates a truth table, either blank under the rule-creation category or
 * as a copy of an existing one under "Edit". Both constructors register the same client handler
 * type name, and only the blank variant sets Filtered.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    using System.Runtime.Serialization;

    using TorveNor.ServiceLayer.Actions.Handlers;

    [DataContract]
    public sealed class CreateTruthTableAction : CreateElementWithBehaviorAction
    {
        public CreateTruthTableAction()
            : base(
                "Truth Table",
                "Creates a new truth table",
                Constants.ACTION_CATEGORY_CREATE_RULE,
                "New Truth Table")
        {
            this.CreateHandlers();
            this.Filtered = true;
        }

        public CreateTruthTableAction(string preselectedTemplateId)
            : base(
                "Copy Truth Table",
                "Creates a copy of the selected truth table",
                "Edit",
                "Copy Truth Table")
        {
            // The copy variant records which template to copy from before its handler is set up.
            this.PreselectedTemplateId = preselectedTemplateId;

            this.CreateHandlers();
        }

        private void CreateHandlers()
        {
            this.SilverLightActionHandler =
                SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateTruthTableActionHandler");
        }
    }
}
