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
                    data["TypeName"] = member.MemberType.ToNativeType()?.FullName;
                    data["CanBePicked"] = canBePicked;
                    if (!objectSelection.HasValue) SetupObjectSelection(target, member);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }

            data["ObjectSelectionOptions"] = objectSelection ?? ObjectSelectionOptions.Define;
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
