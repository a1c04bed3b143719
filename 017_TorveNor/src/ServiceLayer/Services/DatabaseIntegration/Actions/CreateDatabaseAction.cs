/*
 * Declares data-contract action types for database integration: integrating a database, adding or
 * editing tables, views, queries and procedures. Each type has only a constructor, which passes
 * two display strings to BaseActionType and then sets SilverLightActionHandler to the name that
 * SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName returns for a handler short name.
 * The handler short name ties each action to the code that performs it on the client side, so
 * renaming an action class does not change which handler runs, and renaming a handler requires
 * changing the string here.
 */
using System.Runtime.Serialization;
using TorveNor.Utilities.Xml;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.Actions
{
    [DataContract]
    public sealed class CreateDatabaseAction : BaseActionType
    {
        /// <summary>
        /// Use for saving.
        /// </summary>
        public CreateDatabaseAction()
            : base("Integrate with Database", "Integrate with Database")
        {
            // The handler property is set after the base constructor runs, so this value replaces
            // any handler the base constructor might have assigned.
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateDatabaseActionHandler");
        }
    }

    [DataContract]
    public sealed class CreateTableDefininion : BaseActionType
    {
        /// <summary>
        /// Use for saving.
        /// </summary>
        public CreateTableDefininion()
            : base("Add Table ", "Add table access")
        {
            // Handler short names follow the pattern Create or Edit plus TableDefinition,
            // ViewDefinition and so on, plus ActionHandler, but a few actions below depart from
            // it.
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateTableDefinitionActionHandler");
        }
    }

    [DataContract]
    public sealed class EditTableDefininion : BaseActionType
    {
        /// <summary>
        /// Use for saving.
        /// </summary>
        public EditTableDefininion()
            : base("Edit Table ", "Edit a table access")
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditTableDefinitionActionHandler");
        }
    }


    [DataContract]
    public sealed class CreateViewDefininion : BaseActionType
    {
        /// <summary>
        /// Use for saving.
        /// </summary>
        public CreateViewDefininion()
            : base("Add View ", "Add view access")
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateViewDefinitionActionHandler");
        }
    }

    [DataContract]
    public sealed class EditViewDefininion : BaseActionType
    {
        /// <summary>
        /// Use for saving.
        /// </summary>
        public EditViewDefininion()
            : base("Edit View ", "Edit a view access")
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditViewDefinitionActionHandler");               
        }
    }

    [DataContract]
    public sealed class CreateQueryDefininion : BaseActionType
    {
        /// <summary>
        /// Use for saving.
        /// </summary>
        public CreateQueryDefininion()
            : base("Add Query ", "Add Query")
        {
            // This handler name omits "Definition", unlike the table and view actions.
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateQueryActionHandler");
        }
    }

    /// <summary>
    /// The constructor passes (string)null as a third argument; the cast picks the BaseActionType
    /// constructor overload whose third parameter is a string, since a bare null could match more
    /// than one overload.
    /// </summary>
    [DataContract]
    public sealed class EditQueryDefinition : BaseActionType
    {
        /// <summary>
        /// Use for saving.
        /// </summary>
        public EditQueryDefinition()
            : base("Edit Query ", "Edit Query", (string)null)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditQueryActionHandler");               
        }
    }

    [DataContract]
    public sealed class CreateProcedureDefininion : BaseActionType
    {
        /// <summary>
        /// Use for saving.
        /// </summary>
        public CreateProcedureDefininion()
            : base("Add Procedure ", "Add Procedure ")
        {
            // This handler name uses "Add" rather than "Create", so it does not follow from the
            // class name.
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("AddProcedureDefinitionActionHandler");
        }

        /// <summary>
        /// A static Log tagged "Service Layer", created once when the class is first used and
        /// shared by all instances.
        /// </summary>
        private static Log log = new Log("Service Layer");
    }

    [DataContract]
    public sealed class EditProcedureDefinition : BaseActionType
    {
        /// <summary>
        /// Use for saving.
        /// </summary>
        public EditProcedureDefinition()
            : base("Edit Procedure ", "Edit Procedure ")
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditProcedureDefinitionActionHandler");
        }

        /// <summary>
        /// Each procedure action class holds its own static Log with the same tag rather than
        /// sharing one instance.
        /// </summary>
        private static Log log = new Log("Service Layer");
    }
}
