/*
 * Configuration-stored holders wrap arrays of table-access definitions and key field names so they
 * can be written as one value, and an edit object backs a property editor for overriding the
 * action context. The holders keep the arrays they are given, not copies, so later changes to the
 * caller's array show through Definitions and FieldNames. The edit object takes its
 * ActionContextType choices from a live type scan. Its ActionContextIDField choices come from
 * AvailableFields, which the caller must fill.
 */
using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    [Writable]
    public class DatabaseTableAccessDefinitionHolder
    {
        /// <summary>
        /// The constructor stores the caller's array reference as is, and a null array stays null.
        /// </summary>
        [WritableValue]
        private DatabaseTableAccessDefinition[] definitions;
        public DatabaseTableAccessDefinitionHolder() { }
        public DatabaseTableAccessDefinitionHolder(DatabaseTableAccessDefinition[] definitions)
        {
            this.definitions = definitions;
        }
        public DatabaseTableAccessDefinition[] Definitions
        {
            get { return this.definitions; }
            set { this.definitions = value; }
        }
    }
    [Writable]
    public class KeyDefinitionHolder
    {
        [WritableValue]
        private string[] fieldNames;
        public KeyDefinitionHolder() { }
        public KeyDefinitionHolder(string[] fieldNames)
        {
            this.fieldNames = fieldNames;
        }
        public string[] FieldNames
        {
            get { return this.fieldNames; }
            set { this.fieldNames = value; }
        }
    }
    public class OverrideActionContextEditObject
    {
        /// <summary>
        /// Hidden from the editor and null until the caller assigns it; no code here reads it.
        /// </summary>
        [PropertyHidden]
        public string DefinitionID { get; set; } = null;

        private bool overrideActionContext = false;

        [PropertyClassification(new string[] { "Actions" }, "Override Action Context", 0)]
        public bool OverrideActionContext
        {
            get { return this.overrideActionContext; }
            set { this.overrideActionContext = value; }
        }

        private string actionContextType;

        /// <summary>
        /// The visibility of this and ActionContextIDField is tied to the value of
        /// OverrideActionContext. Both keep their stored values when the flag is cleared.
        /// </summary>
        [PropertyHiddenByValue(nameof(OverrideActionContext), false, true)]
        [PropertyClassification(new string[] { "Actions" }, "Action Context Type", 1)]
        [SelectStringEditor(nameof(AvailablePlatformEntities), SelectStringEditorType.DropdownList, true)]
        public string ActionContextType
        {
            get { return this.actionContextType; }
            set { this.actionContextType = value; }
        }

        private string actionContextIDField;

        [PropertyHiddenByValue(nameof(OverrideActionContext), false, true)]
        [PropertyClassification(new string[] { "Actions" }, "Action Context ID Field", 2)]
        [SelectStringEditor(nameof(AvailableFields), SelectStringEditorType.DropdownList, true)]
        public string ActionContextIDField
        {
            get { return this.actionContextIDField; }
            set { this.actionContextIDField = value; }
        }

        /// <summary>
        /// Each read scans again for public types assignable to IPlatformEntity and builds a new
        /// array of their full names. The dropdown for ActionContextType reads its options from
        /// here.
        /// </summary>
        [PropertyHidden(true)]
        public string[] AvailablePlatformEntities
        {
            get => TypeUtilities.FindAllPublicTypes(typeof(IPlatformEntity), true, false)
                .Select(t => t.FullName)
                .ToArray();
        }

        /// <summary>
        /// Nothing in this class fills this array. Until a caller sets it, the ActionContextIDField
        /// dropdown has a null source.
        /// </summary>
        private string[] availableFields;

        [PropertyHidden(true)] 
        public string[] AvailableFields
        {
            get => this.availableFields;
            set => this.availableFields = value;
        }
    }
}
