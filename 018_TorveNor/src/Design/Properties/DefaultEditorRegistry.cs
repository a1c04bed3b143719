/*
 * Maps .NET and platform types to the property-editor attributes used to edit values of those
 * types. One registry is built in a static field. Its private constructor registers one attribute
 * per type through RegisterObjectForType, and GetEditorForType reads entries back through
 * GetObject on that shared instance. When the lookup yields nothing, GetEditorForType picks a
 * generic editor by the type's shape: list-like types get a link-array editor and everything else
 * gets a complex-type editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Approvals;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Properties
{
    public class DefaultEditorRegistry : RegistrationBase<PropertyEditorAttribute>
    {
        /// <summary>
        /// Created during type initialization, so every registration below exists before Instance
        /// is first read. No other code here creates a registry, because the constructor is
        /// private.
        /// </summary>
        private static DefaultEditorRegistry instance = new DefaultEditorRegistry();
        public static DefaultEditorRegistry Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Each call pairs a type with a freshly created attribute object, so no two types share an
        /// attribute instance. A per-entry setting such as IsNullable therefore affects only its
        /// own type.
        /// </summary>
        private DefaultEditorRegistry()
        {
            // String
            this.RegisterObjectForType(typeof(string), new StringEditorAttribute());

            // Enum
            this.RegisterObjectForType(typeof(Enum), new EnumEditorAttribute());

            // Numerics
            this.RegisterObjectForType(typeof(short), new NumericEditorAttribute());
            this.RegisterObjectForType(typeof(int), new NumericEditorAttribute());
            this.RegisterObjectForType(typeof(long), new NumericEditorAttribute());
            this.RegisterObjectForType(typeof(ushort), new NumericEditorAttribute());
            this.RegisterObjectForType(typeof(uint), new NumericEditorAttribute());
            this.RegisterObjectForType(typeof(ulong), new NumericEditorAttribute());
            this.RegisterObjectForType(typeof(byte), new NumericEditorAttribute());
            this.RegisterObjectForType(typeof(sbyte), new NumericEditorAttribute());
            this.RegisterObjectForType(typeof(decimal), new NumericEditorAttribute());
            this.RegisterObjectForType(typeof(float), new NumericEditorAttribute());
            this.RegisterObjectForType(typeof(double), new NumericEditorAttribute());

            // Nullable Numerics
            this.RegisterObjectForType(typeof(short?), new NumericEditorAttribute() { IsNullable = true });
            // These nullable entries, like short? just above, reuse NumericEditorAttribute with
            // IsNullable set to true. The plain numeric entries leave IsNullable at its default.
            this.RegisterObjectForType(typeof(int?), new NumericEditorAttribute() { IsNullable = true });
            this.RegisterObjectForType(typeof(long?), new NumericEditorAttribute() { IsNullable = true });
            this.RegisterObjectForType(typeof(ushort?), new NumericEditorAttribute() { IsNullable = true });
            this.RegisterObjectForType(typeof(uint?), new NumericEditorAttribute() { IsNullable = true });
            this.RegisterObjectForType(typeof(ulong?), new NumericEditorAttribute(){IsNullable = true});
            this.RegisterObjectForType(typeof(byte?), new NumericEditorAttribute(){IsNullable = true});
            this.RegisterObjectForType(typeof(sbyte?), new NumericEditorAttribute(){IsNullable = true});
            this.RegisterObjectForType(typeof(decimal?), new NumericEditorAttribute() { IsNullable = true });
            this.RegisterObjectForType(typeof(float?), new NumericEditorAttribute() { IsNullable = true });
            this.RegisterObjectForType(typeof(double?), new NumericEditorAttribute() { IsNullable = true });

            // Numeric Arrays
            this.RegisterObjectForType(typeof(decimal[]), new NumericArrayEditorAttribute());
            // Only decimal, short, int, long and double arrays get NumericArrayEditorAttribute
            // here. Other numeric arrays, such as float[], have no entry in this constructor, so
            // if GetObject finds nothing for them, GetEditorForType handles them as arrays.
            this.RegisterObjectForType(typeof(short[]), new NumericArrayEditorAttribute());
            this.RegisterObjectForType(typeof(int[]), new NumericArrayEditorAttribute());
            this.RegisterObjectForType(typeof(long[]), new NumericArrayEditorAttribute());
            this.RegisterObjectForType(typeof(double[]), new NumericArrayEditorAttribute());

            // Boolean
            this.RegisterObjectForType(typeof(bool), new BooleanEditorAttribute());
            // bool? gets its own attribute type, not a flag on the bool editor as the numerics do.
            this.RegisterObjectForType(typeof(bool?), new NullableBooleanEditorAttribute());

            // Date & Time
            this.RegisterObjectForType(typeof(Date), new DateEditorAttribute());
            this.RegisterObjectForType(typeof(DateTime), new DateTimeEditorAttribute());
            this.RegisterObjectForType(typeof(DateTime?), new DateTimeEditorAttribute());
            // TimeSpan and TimeSpan? both get a plain PropertyEditorAttribute built from the same
            // identifier string, with no dedicated subclass. Just above, DateTime? likewise shares
            // DateTimeEditorAttribute with DateTime without any nullable setting.
            this.RegisterObjectForType(typeof(TimeSpan), new PropertyEditorAttribute("default:timespan"));
            this.RegisterObjectForType(typeof(TimeSpan?), new PropertyEditorAttribute("default:timespan"));

            // Blob Data
            this.RegisterObjectForType(typeof(byte[]), new FileContentPickerEditorAttribute());

            // File Data
            this.RegisterObjectForType(typeof(FileData), new FilePickerEditorAttribute());

            // File Data Array
            this.RegisterObjectForType(typeof(FileData[]), new MultiFilePickerEditorAttribute());

            // String Array
            this.RegisterObjectForType(typeof(string[]), new PropertyEditorAttribute("Silverdark.Editors.StringArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "StringArrayEditor"));
            
            // Char array
            this.RegisterObjectForType(typeof(char[]), new PropertyEditorAttribute("Silverdark.Editors.CharArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "CharArrayEditor"));

            // DateTime Array
            this.RegisterObjectForType(typeof(DateTime[]), new DateTimeArrayEditorAttribute());

            // Sub-Flow Path
            this.RegisterObjectForType(typeof(FlowReference), new ElementRegistrationPickerEditorWithReference(ElementType.Flow));

            // Report Path
            this.RegisterObjectForType(typeof(ReportReference), new ElementRegistrationPickerEditorWithReference(ElementType.Report));

            // Rule Path
            this.RegisterObjectForType(typeof(RuleReference), new ElementRegistrationPickerEditorWithReference(ElementType.Rule));

            // Form Path
            this.RegisterObjectForType(typeof(FormReference), new ElementRegistrationPickerEditorWithReference(ElementType.Form));
            
            // Truth Table Path
            this.RegisterObjectForType(typeof(TruthTableReference), new ElementRegistrationPickerEditorWithReference(ElementType.TruthTable));
            
            // Approval Path
            this.RegisterObjectForType(typeof(ApprovalChain), new PropertyEditorAttribute("default:approvalChain"));

            // Shortcuts
            this.RegisterObjectForType(typeof(ShortcutInfo), new PropertyEditorAttribute("default:shortcut"));

            // Image Info
            this.RegisterObjectForType(typeof(ImageInfo), new PropertyEditorAttribute("Silverdark.Editors.ImagePicker.ImageInfoEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));

            // Entity Info
            this.RegisterObjectForType(typeof(EntityInformation), new PropertyEditorAttribute("Silverdark.Editors.EntityInformationEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
            
            // Color
            this.RegisterObjectForType(typeof(NorbeTix.UI.Utilities.DesignerColor), new ColorPickerEditorAttribute(false));
            // The string-array, char-array, image and entity entries above name their editor by an
            // assembly-qualified type string. This entry and the color entry instead use dedicated
            // attribute subclasses.
            this.RegisterObjectForType(typeof(DecisionsType), new DecisionsTypePickerEditorAttribute());
        }

        

        /// <summary>
        /// Returns the registered attribute for the type, or a generic fallback when GetObject
        /// returns null. A fallback is a new object on each call, so changes made to one do not
        /// carry over to the next lookup of the same type.
        /// </summary>
        public static PropertyEditorAttribute GetEditorForType(Type type)
        {
            PropertyEditorAttribute attribute = Instance.GetObject(type);
            if (attribute == null)
            {
                // Accepts real arrays and any type implementing the non-generic IList. For
                // example, List<int> implements IList, so when it is unregistered it gets
                // LinkArrayEditorAttribute. A type implementing only IList<T> or IEnumerable<T>
                // falls to the complex-type editor.
                if (type.IsArray || typeof(IList).IsAssignableFrom(type))
                {
                    attribute = new LinkArrayEditorAttribute();
                }
                else
                {
                    // A type that is neither registered nor list-like, such as a plain class, is
                    // edited as a complex type.
                    attribute = new ComplexTypeEditorAttribute();
                }
            }
            return attribute;
            
        }
    }
}
