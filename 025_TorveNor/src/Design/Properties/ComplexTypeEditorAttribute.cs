using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// PropertyEditorDataProviderAttribute extension class defining the editor type to use with this property as
    /// the GridPopup editor as a complex type.
    /// </summary>
    public class ComplexTypeEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Keys of the editor data that name the edited type and the object selection option.
        /// </summary>
        protected const string TYPE_NAME_KEY = "TypeName";
        protected const string OBJECT_SELECTION_OPTIONS_KEY = "ObjectSelectionOptions";
        Log log = new Log(typeof(ComplexTypeEditorAttribute));
        private ObjectSelectionOptions? objectSelection;
        private bool canBePicked = true;

        private void SetupObjectSelection(object target, MemberInformation member)
        {
            objectSelection = ObjectSelectionOptions.Define;
        }

        public ComplexTypeEditorAttribute()
            : base("default:gridPopup")
        {

        }
        /// <summary>
        /// For an editor of its own class name instead of the grid popup.
        /// </summary>
        protected ComplexTypeEditorAttribute(string className)
            : base(className)
        {

        }
        public ComplexTypeEditorAttribute(ObjectSelectionOptions objectSelection)
            : this()
        {
            this.objectSelection = objectSelection;
        }
        public ComplexTypeEditorAttribute(ObjectSelectionOptions objectSelection, bool canBePicked)
            : this(objectSelection)
        {
            this.canBePicked = canBePicked;
        }
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var data = new Dictionary<string, object>();
            try
            {
                if (member != null && member.MemberType != null)
                {
                    // Unlike the array editor this reports the type itself, not an element type,
                    // and always marks it pickable.
                    data[TYPE_NAME_KEY] = member.MemberType.ToNativeType()?.FullName;
                    data["CanBePicked"] = canBePicked;
                    if (!objectSelection.HasValue) SetupObjectSelection(target, member);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }

            data[OBJECT_SELECTION_OPTIONS_KEY] = objectSelection ?? ObjectSelectionOptions.Define;
            return data;
        }

        /// <summary>
        /// The editor treats the value as a string; Convert turns null into an empty string and
        /// other values into their ToString output.
        /// </summary>
        public override Type TypeOverride
        {
            get { return typeof(string); }
        }
        public override object Convert(Type targetType, object value)
        {
            if (targetType == typeof(string))
            {
                return value == null ? string.Empty : value.ToString();
            }
            return value;

        }
    }
}
