/*
 * Maps .NET types to the property editor attributes used to edit them, through one shared registry
 * that is built once. The private constructor registers one attribute per listed type.
 * GetEditorForType first asks the registry, then falls back by the shape of the type: arrays and
 * lists, nullable enums, and everything else as a complex type. Property nodes call it with object
 * to fill in a default editor class name.
 */
using System;
using System.Collections;
using System.Reflection;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Approvals;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Properties
{
    public class DefaultEditorRegistry : RegistrationBase<PropertyEditorAttribute>
    {
        #region Instance

        /// <summary>
        /// Created by the static initializer when the class is first used; since the constructor is
        /// private, this is the only instance.
        /// </summary>
        private static DefaultEditorRegistry instance = new DefaultEditorRegistry();
        public static DefaultEditorRegistry Instance
        {
            get { return instance; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Each call pairs one type with a newly created attribute, so no two types share an
        /// attribute instance.
        /// </summary>
        private DefaultEditorRegistry()
        {
            RegisterObjectForType(typeof(string), new StringEditorAttribute());
            // Registered under System.Enum itself; nullable enums get an editor from the fallback
            // in GetEditorForType when the lookup finds nothing.
            RegisterObjectForType(typeof(Enum), new EnumEditorAttribute());
            RegisterObjectForType(typeof(Int16), new NumericEditorAttribute());
            RegisterObjectForType(typeof(Int32), new NumericEditorAttribute());
            RegisterObjectForType(typeof(Int64), new NumericEditorAttribute());
            RegisterObjectForType(typeof(UInt16), new NumericEditorAttribute());
            RegisterObjectForType(typeof(UInt32), new NumericEditorAttribute());
            RegisterObjectForType(typeof(UInt64), new NumericEditorAttribute());
            RegisterObjectForType(typeof(Byte), new NumericEditorAttribute());
            RegisterObjectForType(typeof(Guid), new GUIDEditorAttribute());
            RegisterObjectForType(typeof(SByte), new NumericEditorAttribute());
            RegisterObjectForType(typeof(Decimal), new NumericEditorAttribute());
            RegisterObjectForType(typeof(Single), new NumericEditorAttribute());
            RegisterObjectForType(typeof(Double), new NumericEditorAttribute());

            // The nullable numeric types get the same numeric editor, with IsNullable set to true.
            RegisterObjectForType(typeof(Int16?), new NumericEditorAttribute() { IsNullable = true });
            RegisterObjectForType(typeof(Int32?), new NumericEditorAttribute() { IsNullable = true });
            RegisterObjectForType(typeof(Int64?), new NumericEditorAttribute() { IsNullable = true });
            RegisterObjectForType(typeof(UInt16?), new NumericEditorAttribute() { IsNullable = true });
            RegisterObjectForType(typeof(UInt32?), new NumericEditorAttribute() { IsNullable = true });
            RegisterObjectForType(typeof(UInt64?), new NumericEditorAttribute() { IsNullable = true });
            RegisterObjectForType(typeof(Byte?), new NumericEditorAttribute() { IsNullable = true });
            RegisterObjectForType(typeof(SByte?), new NumericEditorAttribute() { IsNullable = true });
            RegisterObjectForType(typeof(Decimal?), new NumericEditorAttribute() { IsNullable = true });
            RegisterObjectForType(typeof(Single?), new NumericEditorAttribute() { IsNullable = true });
            RegisterObjectForType(typeof(Double?), new NumericEditorAttribute() { IsNullable = true });

            // Only these five numeric array types are listed; others, such as Single[], reach the
            // link-array fallback in GetEditorForType when the lookup finds nothing.
            RegisterObjectForType(typeof(Decimal[]), new NumericArrayEditorAttribute());
            RegisterObjectForType(typeof(Int16[]), new NumericArrayEditorAttribute());
            RegisterObjectForType(typeof(Int32[]), new NumericArrayEditorAttribute());
            RegisterObjectForType(typeof(Int64[]), new NumericArrayEditorAttribute());
            RegisterObjectForType(typeof(Double[]), new NumericArrayEditorAttribute());
            RegisterObjectForType(typeof(Boolean), new BooleanEditorAttribute());
            RegisterObjectForType(typeof(Boolean?), new NullableBooleanEditorAttribute());
			// bool[] uses the facade-based editor, which converts each element to a
			// BooleanArrayEditorFacade.
			RegisterObjectForType(typeof(Boolean[]), new BooleanArrayEditorAttribute());
            RegisterObjectForType(typeof(Date), new DateEditorAttribute());
            RegisterObjectForType(typeof(DateTime), new DateTimeEditorAttribute());
            // DateTime? shares the DateTime editor and sets no nullable flag.
            RegisterObjectForType(typeof(DateTime?), new DateTimeEditorAttribute());
            RegisterObjectForType(typeof(TimeSpan), new PropertyEditorAttribute("default:timespan"));
            RegisterObjectForType(typeof(TimeSpan?), new PropertyEditorAttribute("default:timespan"));
            RegisterObjectForType(typeof(TimeSpan[]), new TimeSpanArrayEditorAttribute());
            // Byte[] is treated as file content, not as a numeric array.
            RegisterObjectForType(typeof(Byte[]), new FileContentPickerEditorAttribute());
            RegisterObjectForType(typeof(FileData), new FilePickerEditorAttribute());
            RegisterObjectForType(typeof(FileData[]), new MultiFilePickerEditorAttribute());
            // String[] and Char[] name their editor type by an assembly-qualified name plus a
            // short MVC editor name.
            RegisterObjectForType(typeof(String[]), new PropertyEditorAttribute("Silverdark.Editors.StringArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "StringArrayEditor"));
            RegisterObjectForType(typeof(Char[]), new PropertyEditorAttribute("Silverdark.Editors.CharArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "CharArrayEditor"));
            RegisterObjectForType(typeof(DateTime[]), new DateTimeArrayEditorAttribute());

            // Each reference type gets a picker bound to its matching ElementType.
            RegisterObjectForType(typeof(FlowReference), new ElementRegistrationPickerEditorWithReference(ElementType.Flow));
            RegisterObjectForType(typeof(ReportReference), new ElementRegistrationPickerEditorWithReference(ElementType.Report));
			RegisterObjectForType(typeof(RuleReference), new ElementRegistrationPickerEditorWithReference(ElementType.Rule));
            RegisterObjectForType(typeof(FormReference), new ElementRegistrationPickerEditorWithReference(ElementType.Form));
            RegisterObjectForType(typeof(TruthTableReference), new ElementRegistrationPickerEditorWithReference(ElementType.TruthTable));
			// Uses the same key that ApprovalLevelsEditorAttribute passes to its base, but as a
			// plain PropertyEditorAttribute, so the extra approval data is added only where that
			// attribute is applied.
			RegisterObjectForType(typeof(ApprovalData[]), new PropertyEditorAttribute("default:approvalLevels"));
            RegisterObjectForType(typeof(ShortcutInfo), new PropertyEditorAttribute("default:shortcut"));
            RegisterObjectForType(typeof(ImageInfo), new PropertyEditorAttribute("Silverdark.Editors.ImagePicker.ImageInfoEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
            RegisterObjectForType(typeof(EntityInformation), new PropertyEditorAttribute("Silverdark.Editors.EntityInformationEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
            RegisterObjectForType(typeof(DesignerColor), new ColorPickerEditorAttribute(false));
            RegisterObjectForType(typeof(DecisionsType), new DecisionsTypePickerEditorAttribute());
        }
        #endregion

        #region Helper

        /// <summary>
        /// Never returns null. When the lookup finds nothing, an array or IList type such as
        /// List&lt;string&gt; gets a new LinkArrayEditorAttribute, a nullable enum such as
        /// DayOfWeek? gets a nullable EnumEditorAttribute, and anything else gets a
        /// ComplexTypeEditorAttribute. The array check runs first, and each fallback attribute is a
        /// new instance on every call.
        /// </summary>
        public static PropertyEditorAttribute GetEditorForType(Type type)
        {
            PropertyEditorAttribute attribute = Instance.GetObject(type);
            if (attribute == null && (type.IsArray || typeof(IList).IsAssignableFrom(type))) attribute = new LinkArrayEditorAttribute();
            else if (
                attribute == null
                && Nullable.GetUnderlyingType(type) != null
                && Nullable.GetUnderlyingType(type).IsEnum
            )
                attribute = new EnumEditorAttribute()
                {
                    IsNullable = true
                };
            else if (attribute == null) attribute = new ComplexTypeEditorAttribute();
            return attribute;
        }

        #endregion
    }
}
