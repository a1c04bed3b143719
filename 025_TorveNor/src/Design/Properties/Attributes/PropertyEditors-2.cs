/*
 * Declares three editor attributes: an editable drop-down, a picker for references to design
 * elements, and an embedded property-grid editor. Each passes its editor type name to its base and
 * adds its own entries to the editor data. The drop-down's choices come either from a fixed array
 * given to the constructor or, when a property name is given, from reading that property off the
 * edited object by reflection on every GetEditorData call. The element picker edits reference
 * properties as strings and lists the reference types it serves.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class EditableDropDownEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        /// <summary>
        /// When this is set, GetValues reads the choices from this property of the target and
        /// replaces any array given to the constructor.
        /// </summary>
        private string valuesPropertyName;
        /// <summary>
        /// Holds the fixed choices, and is overwritten with the named property's value each time
        /// GetValues reads it.
        /// </summary>
        private string[] values = null;

        public EditableDropDownEditorAttribute()
            : base
            (
                "Silverdark.Editors.EditableDropDownEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "EditableDropDownEditor"
            )
        {
        }

        public EditableDropDownEditorAttribute(string[] values)
            : this()
        {
            this.values = values;
        }

        public EditableDropDownEditorAttribute(string valuesPropertyName)
            : this()
        {
            this.valuesPropertyName = valuesPropertyName;
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var toReturn = new System.Collections.Generic.Dictionary<string, object>();
            toReturn["values"] = this.GetValues(target, member);
            return toReturn;
        }

        protected virtual string[] GetValues(object target, MemberInformation member)
        {
            // Reflection looks for instance properties, public or not, whose name matches exactly.
            // The target must be non-null and such a property must exist; otherwise the lookup or
            // data[0] throws.
            if (!string.IsNullOrWhiteSpace(this.valuesPropertyName))
            {
                System.Reflection.MemberInfo[] data =
                    target.GetType()
                        .FindMembers(
                            System.Reflection.MemberTypes.Property,
                            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                            | System.Reflection.BindingFlags.NonPublic, (m, c) =>
                                m.Name.Equals((string) c) && m is System.Reflection.PropertyInfo,
                            this.valuesPropertyName);

                var propInfo = (System.Reflection.PropertyInfo) data[0];
                // The property must return a string[] or null; its value is stored in the field,
                // so the attribute keeps the list from the last target it read.
                this.values = (string[]) propInfo.GetValue(target, null);
            }
            // Null becomes an empty array, so the editor always receives an array.
            return this.values ?? new string[] { };
        }

        public System.Type[] GetForTypes()
        {
            return new[] { typeof(string) };
        }
    }

    [RuntimeSelectablePropertyEditor]
    public class ElementRegistrationPickerEditorWithReference : ElementRegistrationPickerEditor, IRuntimeSelectablePropertyEditor, Internal.IUseOverridenType
    {
        private Log log = new Log(typeof(ElementRegistrationPickerEditorWithReference));
        /// <summary>
        /// Keeps the single element type passed to the one-argument constructor; the parameterless
        /// constructor leaves it at its default.
        /// </summary>
        private TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType StringElementType;

        /// <summary>
        /// Limits the picker to the one element type given.
        /// </summary>
        public ElementRegistrationPickerEditorWithReference(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType elementType)
            : base(
                new[] { elementType })
        {
            this.StringElementType = elementType;
        }

        /// <summary>
        /// The editor chosen by name at runtime (RuntimeSelectablePropertyEditorHelper.CreateEditor)
        /// picks any of the element types whose references it edits.
        /// </summary>
        public ElementRegistrationPickerEditorWithReference()
            : base(new[]
            {
                TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow,
                TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Report,
                TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Rule,
                TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.TruthTable,
                TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Form,
            })
        {
        }

        /// <summary>
        /// References are edited as strings instead of as their reference types.
        /// </summary>
        public override System.Type TypeOverride
        {
            get
            {
                return typeof(string);
            }
        }

        public bool UseOverridenType
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The five reference types match, in order, the five element types that the parameterless
        /// constructor offers; the new modifier hides the base GetForTypes.
        /// </summary>
        public new System.Type[] GetForTypes()
        {
            return new[]
            { 
                typeof(TorveNor.Data.DataTypes.FlowReference),
                typeof(TorveNor.Data.DataTypes.ReportReference),
                typeof(TorveNor.Data.DataTypes.RuleReference), 
                typeof(TorveNor.Data.DataTypes.TruthTableReference),
                typeof(TorveNor.Data.DataTypes.FormReference),
            };
        }
    }

    public class EmbeddedEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private const string EDITOR_TYPE_NAME = "NorbeTix.UI.Controls.PropertyGrid.PropertyGridEmbeddedEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        public const string HIDE_TOP_CATEGORY_NAME = "HideTopCategory";

        public EmbeddedEditorAttribute()
            : base(
                 EDITOR_TYPE_NAME,
                "PropertyGridEmbeddedEditor")
        {
        }

        /// <summary>
        /// Lets a caller set HideTopCategory at construction.
        /// </summary>
        public EmbeddedEditorAttribute(bool hideTopCategory)
            : this()
        {
            this.HideTopCategory = hideTopCategory;
        }

        public bool HideTopCategory { get; set; }

        /// <summary>
        /// Sends HideTopCategory under the key HIDE_TOP_CATEGORY_NAME; it is false unless the bool
        /// constructor or the property sets it.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var toReturn = new System.Collections.Generic.Dictionary<string, object>();
            toReturn[HIDE_TOP_CATEGORY_NAME] = this.HideTopCategory;
            return toReturn;
        }

    }
}
