/*
 * Builds the form designer's controls and the lists of controls a user may swap them for. A static
 * table maps each control type to its swap targets. GetDefaultControlForType picks a first control
 * from a data description. The GetControlReplacements overloads list candidates either from a
 * component's mapped types or from a data description's type name. Each candidate is wrapped in a
 * ControlReplacement whose Name comes from the control's type, and BuildFormControl rebuilds a
 * list and takes the entry whose Name matches a serialized ControlReplacementInfo, copying merge
 * properties across from the old control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Components;
using TorveNor.Utilities.Data;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Form
{
    public class FormControlFactory
    {
        /// <summary>
        /// Keys are matched against the exact runtime type from GetType, so a subclass of a listed
        /// control finds no entry. The table is not fully symmetric: SilverImageButton lists
        /// SilverImage, but SilverImage lists only SilverImageButton.
        /// </summary>
        private static Dictionary<Type, IEnumerable<Type>> mappings;
        /// <summary>
        /// Runs once before the class is first used, and the table is not changed anywhere else in
        /// this class.
        /// </summary>
        static FormControlFactory()
        {
            mappings = new Dictionary<Type, IEnumerable<Type>>();
            mappings.Add(typeof(SilverTextBox), new Type[] { typeof(SilverTextArea), typeof(SilverRichTextBox), typeof(SilverDropDownButton), typeof(SilverPasswordBox) });
            mappings.Add(typeof(SilverTextArea), new Type[] { typeof(SilverTextBox), typeof(SilverRichTextBox), typeof(SilverDropDownButton), typeof(SilverPasswordBox) });
            mappings.Add(typeof(SilverRichTextBox), new Type[] { typeof(SilverTextBox), typeof(SilverTextArea), typeof(SilverDropDownButton), typeof(SilverPasswordBox) });
            mappings.Add(typeof(SilverDropDownButton), new Type[] { typeof(SilverTextBox), typeof(SilverTextArea), typeof(SilverRichTextBox), typeof(SilverPasswordBox) });
            mappings.Add(typeof(SilverPasswordBox), new Type[] { typeof(SilverTextBox), typeof(SilverTextArea), typeof(SilverRichTextBox), typeof(SilverDropDownButton) });
            mappings.Add(typeof(SilverButton), new Type[] { typeof(SilverHyperlinkButton), typeof(SilverImageButton) });
            mappings.Add(typeof(SilverHyperlinkButton), new Type[] { typeof(SilverButton), typeof(SilverImageButton) });
            mappings.Add(typeof(SilverImageButton), new Type[] { typeof(SilverButton), typeof(SilverHyperlinkButton), typeof(SilverImage) });
            mappings.Add(typeof(SilverCalendar), new Type[] { typeof(SilverDatePicker), typeof(SilverDateTimePicker) });
            mappings.Add(typeof(SilverDatePicker), new Type[] { typeof(SilverCalendar), typeof(SilverDateTimePicker) });
            mappings.Add(typeof(SilverDateTimePicker), new Type[] { typeof(SilverCalendar), typeof(SilverDatePicker) });
            mappings.Add(typeof(SilverNumberBox), new Type[] { typeof(SilverProgress), typeof(SilverSlider) });
            mappings.Add(typeof(SilverProgress), new Type[] { typeof(SilverNumberBox), typeof(SilverSlider) });
            mappings.Add(typeof(SilverSlider), new Type[] { typeof(SilverNumberBox), typeof(SilverProgress) });
            mappings.Add(typeof(SilverToggleButton), new Type[] { typeof(SilverCheckBox) });
            mappings.Add(typeof(SilverCheckBox), new Type[] { typeof(SilverToggleButton) });
            mappings.Add(typeof(SilverImage), new Type[] { typeof(SilverImageButton) });
        }

        /// <summary>
        /// Returns true only when the exact runtime type is a key in the table; null gives false.
        /// For any other type, GetControlReplacements(component) yields nothing.
        /// </summary>
        public static bool CanReplaceComponent(NorbeTix.UI.Forms.IFormComponent component)
        {
            if (component == null)
                return false;

            return mappings.ContainsKey(component.GetType());
        }
        
        /// <summary>
        /// Returns null when data or data.Type is null. The switch compares the simple type name
        /// without its namespace. Types not listed fall to the default case, so UInt32 or Guid gets
        /// a value label rather than a number box or text box.
        /// </summary>
        public static NorbeTix.UI.Forms.IFormComponent GetDefaultControlForType(DataDescription data)
        {
            NorbeTix.UI.Forms.IFormComponent formControl = null;

            if (data != null && data.Type != null)
            {
                if (data.IsList)
                {
                    // A list always becomes a label that shows its display name, or its Name when
                    // DisplayName is null, whatever its item type.
                    formControl = new SilverLabel { DataName = data.Name, Text = StringUtils.FixLabelText(data.DisplayName ?? data.Name), IsCreatedFromData = true };
                }
                else
                {
                    switch (data.Type.Name)
                    {
                        case "String":
                            formControl = new SilverTextBox { DataName = data.Name, IsCreatedFromData = true };
                            break;
                        case "Boolean":
                            formControl = new SilverCheckBox { DataName = data.Name, IsCreatedFromData = true };
                            break;
                        case "DateTime":
                            formControl = new SilverDateTimePicker { DataName = data.Name, IsCreatedFromData = true };
                            break;
                        case "Int16":
                        case "Int32":
                        case "Int64":
                        case "Single":
                        case "Double":
                        case "Byte":
                        case "Decimal":
                        case "UInt64":
                            // The output type is chosen from the same name, so an Int32 field
                            // gives a number box whose output type is derived from "Int32".
                            formControl = new SilverNumberBox { DataName = data.Name, IsCreatedFromData = true, OutputType = SilverNumberBox.GetOutputTypeFromTypeName(data.Type.Name) };
                            break;
                        default:
                            formControl = new SilverLabel { DataName = data.Name, DataNameRequired = true, IsCreatedFromData = true };
                            break;
                    }
                }
            }

            return formControl;
        }
        /// <summary>
        /// Stored controls are not reused: the candidate list is built again and the first entry
        /// with a matching Name is returned as a new instance. The list comes from the data
        /// description when the info carries one, and otherwise from the component's type mapping,
        /// which calls component.GetType and so needs a non-null component. Returns null when
        /// replacement is null or no Name matches.
        /// </summary>
        public static NorbeTix.UI.Forms.IFormComponent BuildFormControl(NorbeTix.UI.Forms.IFormComponent component, ControlReplacementInfo replacement)
        {
            if (replacement == null)
                return null;

            // Two candidates of the same control type share a Name, so FirstOrDefault always picks
            // the earlier of them.
            ControlReplacement replacementInfo = replacement.DataDescription != null ? GetControlReplacements(replacement.DataDescription).FirstOrDefault(item => item.Name == replacement.Name) : GetControlReplacements(component).FirstOrDefault(item => item.Name == replacement.Name);
            if (replacementInfo != null && replacementInfo.Control != null)
            {
                if (replacementInfo.Control is IComponentReplacement)
                {
                    // For each named property, the value is read from the old component and
                    // written to the new control only when both types expose it and the target can
                    // be written. Any other name is skipped without error.
                    IEnumerable<string> mergeProperties = ((IComponentReplacement)replacementInfo.Control).GetMergeProperties();
                    foreach (string propName in mergeProperties)
                    {
                        DataMemberAccessor orginalAcc = DataUtilities.GetDataMemberAccessor(component.GetType(), propName);
                        DataMemberAccessor toSetAcc = DataUtilities.GetDataMemberAccessor(replacementInfo.Control.GetType(), propName);

                        if (orginalAcc != null && toSetAcc != null && toSetAcc.CanWrite)
                        {
                            toSetAcc.SetValue(replacementInfo.Control, orginalAcc.GetValue(component));
                        }
                    }
                }
                return replacementInfo.Control;
            }
            return null;
        }
        /// <summary>
        /// Yields the component itself first as the current choice, then each mapped alternative
        /// whose Name differs from it. For a SilverTextBox, the "Text Box" entry is therefore not
        /// listed twice. Each enumeration creates fresh control instances.
        /// </summary>
        public static IEnumerable<ControlReplacement> GetControlReplacements(NorbeTix.UI.Forms.IFormComponent component, string dataName)
        {
            ControlReplacement defaultReplacement = new ControlReplacement { Control = component };
            yield return defaultReplacement;
            foreach (ControlReplacement replacement in GetControlReplacements(component))
            {
                if (replacement.Name != defaultReplacement.Name)
                    yield return replacement;
            }

        }
        /// <summary>
        /// Like the overload above, but the first option carries the data description, so its
        /// ReplacementInfo rebuilds from the data type rather than from the component's mapping.
        /// </summary>
        public static IEnumerable<ControlReplacement> GetAlternativeControls(NorbeTix.UI.Forms.IFormComponent component, DataDescription data)
        {
            ControlReplacement defaultOption = new ControlReplacement { DataDescription = data, Control = component };
            yield return defaultOption;

            foreach (ControlReplacement replacement in GetControlReplacements(data))
            {
                if (replacement.Name != defaultOption.Name)
                    yield return replacement;
            }
        }
        /// <summary>
        /// This is an iterator, so the null dereference in component.GetType happens on the first
        /// MoveNext, not when the method is called. Unmapped types yield an empty sequence.
        /// </summary>
        public static IEnumerable<ControlReplacement> GetControlReplacements(NorbeTix.UI.Forms.IFormComponent component)
        {
            Type componentType = component.GetType();
            if (mappings.ContainsKey(componentType))
            {
                string dataName = null;
                if (component is ISilverFormDataName)
                {
                    dataName = ((ISilverFormDataName)component).DataName;
                }

                // The two labels come before the mapped types, so every mapped control, such as a
                // slider, also offers label alternatives.
                foreach (ControlReplacement replacement in GetLabelsReplacement(dataName))
                    yield return replacement;

                foreach (Type replacementType in mappings[componentType])
                {
                    // Activator needs a parameterless constructor. If the instance is not an
                    // IFormComponent, the as-cast gives null and the candidate's Name becomes
                    // "unknown".
                    NorbeTix.UI.Forms.IFormComponent newControl = Activator.CreateInstance(replacementType) as NorbeTix.UI.Forms.IFormComponent;
                    // The data binding is carried over only when the old control had a non-empty
                    // DataName and the new type can hold one.
                    if (!string.IsNullOrEmpty(dataName) && newControl is ISilverFormDataName)
                    {
                        ((ISilverFormDataName)newControl).DataName = dataName;
                    }
                    yield return new ControlReplacement { Control = newControl };
                }
            }
        }

        /// <summary>
        /// Builds the list eagerly and returns an empty array when data or its Type is null.
        /// Default labels always come before the type-specific options. A non-list Boolean gives
        /// three entries: value label, name label, check box. When IsList is set, the type-specific
        /// helpers yield nothing, so only the name label remains.
        /// </summary>
        public static ControlReplacement[] GetControlReplacements(DataDescription data)
        {
            List<ControlReplacement> options = new List<ControlReplacement>();

            if (data != null && data.Type != null)
            {
                switch (data.Type.Name)
                {
                    case "String":
                        options.AddRange(GetDefaultReplacements(data));
                        options.AddRange(GetStringReplacements(data));       
                        break;
                    case "Boolean":
                        options.AddRange(GetDefaultReplacements(data));
                        options.AddRange(GetBooleanReplacements(data));
                        break;
                    case "DateTime":
                        options.AddRange(GetDefaultReplacements(data));
                        options.AddRange(GetDateTimeReplacements(data));
                        break;
                    case "Int16":
                    case "Int32":
                    case "Int64":
                    case "Single":
                    case "Double":
                    case "Byte":
                    case "Decimal":
                    case "UInt64":
                        options.AddRange(GetDefaultReplacements(data));
                        options.AddRange(GetNumericReplacements(data));
                        break;

                    default:
                        options.AddRange(GetDefaultReplacements(data));
                        options.AddRange(GetGenericReplacements(data));
                        break;
                }
            }

            return options.ToArray();
        }

        /// <summary>
        /// A non-list value gets a value label (DataNameRequired) and then a name label. A list
        /// gets only the name label, which shows the display name or, when that is null, the Name.
        /// </summary>
        private static IEnumerable<ControlReplacement> GetDefaultReplacements(DataDescription data)
        {
            if (!data.IsList)
                yield return new ControlReplacement { DataDescription = data, Control = new SilverLabel { DataName = data.Name, DataNameRequired = true } };

            yield return new ControlReplacement { DataDescription = data, Control = new SilverLabel { DataName = data.Name, Text = StringUtils.FixLabelText(data.DisplayName ?? data.Name) } };
        }

        /// <summary>
        /// These labels carry no DataDescription, and dataName may be null when the component has
        /// no data name.
        /// </summary>
        private static IEnumerable<ControlReplacement> GetLabelsReplacement(string dataName)
        {   
            yield return new ControlReplacement { Control = new SilverLabel { DataName = dataName, DataNameRequired = true } };
            yield return new ControlReplacement { Control = new SilverLabel { DataName = dataName, Text = StringUtils.FixLabelText(dataName) } };
        }
        private static IEnumerable<ControlReplacement> GetStringReplacements(DataDescription data)
        {
            if (!data.IsList)
            {
                // The display text is the data name in square brackets, so data named Title gives
                // "[Title]".
                yield return new ControlReplacement { DataDescription = data, Control = new SilverRichTextDisplay { DataName = data.Name, StaticInput = false, XmlText = "[" + data.Name + "]" } };
                yield return new ControlReplacement { DataDescription = data, Control = new SilverTextBox { DataName = data.Name } };
                yield return new ControlReplacement { DataDescription = data, Control = new SilverRichTextBox { DataName = data.Name } };
            }
        }
        private static IEnumerable<ControlReplacement> GetBooleanReplacements(DataDescription data)
        {
            if (!data.IsList)
                yield return new ControlReplacement { DataDescription = data, Control = new SilverCheckBox { DataName = data.Name } };
        }
        private static IEnumerable<ControlReplacement> GetDateTimeReplacements(DataDescription data)
        {
            if (!data.IsList)
            {
                yield return new ControlReplacement { DataDescription = data, Control = new SilverDatePicker { DataName = data.Name } };
                yield return new ControlReplacement { DataDescription = data, Control = new SilverDateTimePicker { DataName = data.Name } };
                yield return new ControlReplacement { DataDescription = data, Control = new SilverCalendar { DataName = data.Name } };
            }
        }
        private static IEnumerable<ControlReplacement> GetNumericReplacements(DataDescription data)
        {
            if (!data.IsList)
            {
                yield return new ControlReplacement { DataDescription = data, Control = new SilverTextBox { DataName = data.Name } };
                // The output type comes from the data type name, as in GetDefaultControlForType.
                yield return new ControlReplacement { DataDescription = data, Control = new SilverNumberBox { DataName = data.Name, OutputType = SilverNumberBox.GetOutputTypeFromTypeName(data.Type.Name) } };
            }
        }
        private static IEnumerable<ControlReplacement> GetGenericReplacements(DataDescription data)
        {
            if (!data.IsList)
            {
                // Any type without its own case, when not a list, is offered only a text box
                // beyond the labels.
                yield return new ControlReplacement { DataDescription = data, Control = new SilverTextBox { DataName = data.Name } };
            }
        }
    }
    /// <summary>
    /// Pairs a candidate control with an optional data description. Name is the key
    /// BuildFormControl uses to find this candidate again after a round trip through
    /// ControlReplacementInfo.
    /// </summary>
    public class ControlReplacement
    {
        public DataDescription DataDescription { get; set; }
        /// <summary>
        /// Uses exact type checks, so subclasses fall through to ComponentName, and a null Control
        /// gives "unknown". Labels are told apart by DataNameRequired: true gives "Label Of Data
        /// Value", false gives "Label Of Data Name".
        /// </summary>
        public string Name
        {
            get
            {
                string name = "unknown";
                if (this.Control != null)
                {
                    Type type = this.Control.GetType();
                    if (type == typeof(SilverLabel))
                        name = ((SilverLabel)this.Control).DataNameRequired ? "Label Of Data Value" : "Label Of Data Name";
                    else if (type == typeof(SilverTextBox))
                        name = "Text Box";
                    else if (type == typeof(SilverNumberBox))
                        name = "Number Box";
                    else if (type == typeof(SilverCheckBox))
                        name = "CheckBox";
                    else if (type == typeof(SilverDatePicker))
                        name = "Date Picker";
                    else if (type == typeof(SilverDateTimePicker))
                        name = "DateTime Picker";
                    else if (type == typeof(SilverCalendar))
                        name = "Calendar";
                    else if (type == typeof(SilverRichTextDisplay))
                        name = "RichTextDisplay";
                    else if (type == typeof(SilverRichTextBox))
                        name = "RichTextBox";
                    else name = Control.ComponentName;
                }

                return name;
            }
        }
        /// <summary>
        /// False when Control is null or does not implement IComponentQuickEdit; otherwise the
        /// control's own flag.
        /// </summary>
        public bool CanGenerateLabel
        {
            get
            {
                return Control != null && Control is IComponentQuickEdit && ((IComponentQuickEdit)Control).CanGenerateLabel;
            }
        }
        
        public NorbeTix.UI.Forms.IFormComponent Control { get; set; }

        /// <summary>
        /// Creates a new info object on each read and is null when there is no control. The control
        /// itself is left out; only DataDescription and Name are needed to rebuild it.
        /// </summary>
        public ControlReplacementInfo ReplacementInfo
        {
            get
            {
                if (Control == null)
                    return null;
                
                return new ControlReplacementInfo
                {
                    DataDescription = DataDescription,
                    Name = Name,
                    CanGenerateLabel = CanGenerateLabel
                };
            }
        }
    }

    /// <summary>
    /// Serializable summary of a replacement: the three members listed below, without the control
    /// instance.
    /// </summary>
    [DataContract]
    public class ControlReplacementInfo
    {
        [DataMember]
        public DataDescription DataDescription { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool CanGenerateLabel { get; set; }
    }
    /// <summary>
    /// Points the property grid at a merge text editor by passing the base class an
    /// assembly-qualified type name and an editor key.
    /// </summary>
    public sealed class FormControlTextMergeEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public FormControlTextMergeEditorAttribute()
            : base("Silverdark.Designers.Common.Mapping.MergeTextEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "MergeTextEditor")
        {
        }
        /// <summary>
        /// formSessionInfoId is null when the target does not implement IFormSessionInfoConsumer.
        /// componentId uses a hard cast, so a target that is not an IFormComponent throws
        /// InvalidCastException. allowFormatting is always true.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> selectionData = new Dictionary<string, object>();
            selectionData["formSessionInfoId"] = (target as TorveNor.Design.Form.ComponentData.IFormSessionInfoConsumer)?.FormSessionInfoID;
            selectionData["componentId"] = ((NorbeTix.UI.Forms.IFormComponent)target).ComponentId;
            selectionData["allowFormatting"] = true;
            return selectionData;
        }
    }
}
