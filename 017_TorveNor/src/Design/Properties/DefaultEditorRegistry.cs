/*
 * Maps CLR types to the property editor attribute used to edit values of that type. A private
 * constructor fills one shared registry with fixed type-to-editor pairs, and the static instance
 * is built once, when the class is first used. GetEditorForType asks that registry first. If
 * nothing is found, it falls back in order: arrays and IList implementations get a link-array
 * editor, nullable enums get a nullable enum editor, and anything else gets a complex-type editor,
 * so it never returns null.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Approvals;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// Registry for mapping types.
	/// </summary>
	public class DefaultEditorRegistry : RegistrationBase<PropertyEditorAttribute>
	{
		#region Constructors
		/// <summary>
		/// Private constructor.
		/// </summary>
		private DefaultEditorRegistry()
		{
			// The string editor is registered with its flag set to false; the color editor at the
			// end of this list is registered the same way.
			RegisterObjectForType(typeof( string ), new StringEditorAttribute(false));
			// Enum is keyed by the System.Enum base type itself. Nullable enums are handled
			// separately in GetEditorForType when the lookup for them returns nothing.
			RegisterObjectForType(typeof( Enum ), new EnumEditorAttribute());
			// Each non-nullable numeric type gets its own NumericEditorAttribute instance, with
			// IsNullable left at its default.
			RegisterObjectForType(typeof( short ), new NumericEditorAttribute());
			RegisterObjectForType(typeof( int ), new NumericEditorAttribute());
			RegisterObjectForType(typeof( long ), new NumericEditorAttribute());
			RegisterObjectForType(typeof( ushort ), new NumericEditorAttribute());
			RegisterObjectForType(typeof( uint ), new NumericEditorAttribute());
			RegisterObjectForType(typeof( ulong ), new NumericEditorAttribute());
			RegisterObjectForType(typeof( byte ), new NumericEditorAttribute());
			RegisterObjectForType(typeof( Guid ), new Attributes.GUIDEditorAttribute());
			RegisterObjectForType(typeof( sbyte ), new NumericEditorAttribute());
			RegisterObjectForType(typeof( decimal ), new NumericEditorAttribute());
			RegisterObjectForType(typeof( float ), new NumericEditorAttribute());
			RegisterObjectForType(typeof( double ), new NumericEditorAttribute());
			// The nullable numeric types reuse the same attribute class with IsNullable set to
			// true, which is what separates them from their non-nullable counterparts.
			RegisterObjectForType(typeof( short? ), new NumericEditorAttribute { IsNullable = true });
			RegisterObjectForType(typeof( int? ), new NumericEditorAttribute { IsNullable = true });
			RegisterObjectForType(typeof( long? ), new NumericEditorAttribute { IsNullable = true });
			RegisterObjectForType(typeof( ushort? ), new NumericEditorAttribute { IsNullable = true });
			RegisterObjectForType(typeof( uint? ), new NumericEditorAttribute { IsNullable = true });
			RegisterObjectForType(typeof( ulong? ), new NumericEditorAttribute { IsNullable = true });
			RegisterObjectForType(typeof( byte? ), new NumericEditorAttribute { IsNullable = true });
			RegisterObjectForType(typeof( sbyte? ), new NumericEditorAttribute { IsNullable = true });
			RegisterObjectForType(typeof( decimal? ), new NumericEditorAttribute { IsNullable = true });
			RegisterObjectForType(typeof( float? ), new NumericEditorAttribute { IsNullable = true });
			RegisterObjectForType(typeof( double? ), new NumericEditorAttribute { IsNullable = true });
			// The decimal, short, int, long and double arrays share the numeric array editor.
			// Other numeric arrays are not listed here, and neither is byte[], which is mapped to
			// a file-content picker further down.
			RegisterObjectForType(typeof( decimal[] ), new Attributes.NumericArrayEditorAttribute());
			RegisterObjectForType(typeof( short[] ), new Attributes.NumericArrayEditorAttribute());
			RegisterObjectForType(typeof( int[] ), new Attributes.NumericArrayEditorAttribute());
			RegisterObjectForType(typeof( long[] ), new Attributes.NumericArrayEditorAttribute());
			RegisterObjectForType(typeof( double[] ), new Attributes.NumericArrayEditorAttribute());
			RegisterObjectForType(typeof( bool ), new BooleanEditorAttribute());
			// bool? uses a separate editor class instead of a flag on the boolean editor.
			RegisterObjectForType(typeof( bool? ), new NullableBooleanEditorAttribute());
			RegisterObjectForType(typeof( bool[] ), new BooleanArrayEditorAttribute());
			RegisterObjectForType(typeof( Date ), new Attributes.DateEditorAttribute());
			RegisterObjectForType(typeof( DateTime ), new Attributes.DateTimeEditorAttribute());
			// DateTime? shares the DateTime editor class with no nullable flag set, unlike the
			// numeric types.
			RegisterObjectForType(typeof( DateTime? ), new Attributes.DateTimeEditorAttribute());
			// TimeSpan and TimeSpan? are both mapped to a plain PropertyEditorAttribute identified
			// by the same string key.
			RegisterObjectForType(typeof( TimeSpan ), new PropertyEditorAttribute("default:timespan"));
			RegisterObjectForType(typeof( TimeSpan? ), new PropertyEditorAttribute("default:timespan"));
			RegisterObjectForType(typeof( TimeSpan[] ), new Attributes.TimeSpanArrayEditorAttribute());
			RegisterObjectForType(typeof( byte[] ), new Attributes.FileContentPickerEditorAttribute());
			RegisterObjectForType(typeof( FileData ), new Attributes.FilePickerEditorAttribute());
			RegisterObjectForType(typeof( FileData[] ), new Attributes.MultiFilePickerEditorAttribute());
			// string[] and char[] name their editors by assembly-qualified type string and short
			// name, not by a dedicated attribute class.
			RegisterObjectForType(typeof( string[] ), new PropertyEditorAttribute("Silverdark.Editors.StringArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "StringArrayEditor"));
			RegisterObjectForType(typeof( char[] ), new PropertyEditorAttribute("Silverdark.Editors.CharArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "CharArrayEditor"));
			RegisterObjectForType(typeof( DateTime[] ), new Attributes.DateTimeArrayEditorAttribute());
			// All five reference types share one picker attribute class, and each is told which
			// element type it may pick.
			RegisterObjectForType(typeof( FlowReference ), new Attributes.ElementRegistrationPickerEditorWithReference(ServiceLayer.Services.ConfigurationStorage.ElementType.Flow));
			RegisterObjectForType(typeof( ReportReference), new Attributes.ElementRegistrationPickerEditorWithReference(ServiceLayer.Services.ConfigurationStorage.ElementType.Report));
			RegisterObjectForType(typeof( RuleReference ), new Attributes.ElementRegistrationPickerEditorWithReference(ServiceLayer.Services.ConfigurationStorage.ElementType.Rule));
			RegisterObjectForType(typeof( FormReference ), new Attributes.ElementRegistrationPickerEditorWithReference(ServiceLayer.Services.ConfigurationStorage.ElementType.Form));
			RegisterObjectForType(typeof( TruthTableReference ), new Attributes.ElementRegistrationPickerEditorWithReference(ServiceLayer.Services.ConfigurationStorage.ElementType.TruthTable));
			RegisterObjectForType(typeof( ApprovalData[] ), new ApprovalLevelsEditorAttribute());
			RegisterObjectForType(typeof( ShortcutInfo ), new PropertyEditorAttribute( "default:shortcut" ));
			RegisterObjectForType(typeof( ServiceLayer.Services.Image.ImageInfo ), new PropertyEditorAttribute( "Silverdark.Editors.ImagePicker.ImageInfoEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ));
			RegisterObjectForType(typeof( EntityInformation ), new PropertyEditorAttribute( "Silverdark.Editors.EntityInformationEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ));
			RegisterObjectForType(typeof( DesignerColor ), new Attributes.ColorPickerEditorAttribute( false ));
			RegisterObjectForType(typeof( DesignerColor[] ), new Attributes.ColorPickerArrayEditorAttribute());
			RegisterObjectForType(typeof( TorveNor.Design.Flow.Mapping.DecisionsType ), new Attributes.DecisionsTypePickerEditorAttribute());
			RegisterObjectForType( typeof( TorveNor.Design.Flow.CoreSteps.Metro.ReportDateRange ), new PropertyEditorAttribute( "ReportDateRange" ) );
		}
		#endregion

		/// <summary>
		/// Hidden singleton instance.
		/// </summary>
		private static DefaultEditorRegistry instance = new DefaultEditorRegistry();

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static DefaultEditorRegistry Instance
		{
			// Returns the single instance created by the static field initializer, so every caller
			// sees the same registrations.
			get { return DefaultEditorRegistry.instance; }
		}

		#region Methods
		/// <summary>
		/// Gets the editor for type.
		/// </summary>
		/// <param name="type">The type.</param>
		public static PropertyEditorAttribute GetEditorForType(Type type)
		{
			// The registry lookup comes first, so a registered array type such as int[] keeps its
			// own editor and never reaches the generic array fallback.
			PropertyEditorAttribute specialEditor = DefaultEditorRegistry.Instance.GetObject(type);
			if (specialEditor == null)
			{
				// Example: an unregistered List<string> implements IList and gets a link-array
				// editor, as does any unregistered array type.
				if (type.IsArray || typeof(System.Collections.IList).IsAssignableFrom(type))
				{
					specialEditor = new LinkArrayEditorAttribute();
				}
			}
			// This branch only runs when both earlier steps found nothing. Example:
			// Nullable<SomeEnum> has an underlying type that is an enum, so it gets an enum editor
			// with IsNullable set.
			if (specialEditor == null && Nullable.GetUnderlyingType(type) != null && Nullable.GetUnderlyingType(type).IsEnum)
			{
				specialEditor = new EnumEditorAttribute { IsNullable = true };
			}
			else if (specialEditor == null)
			{
				// Any other unregistered type, such as a plain class, falls through to the
				// complex-type editor. Like the other fallbacks, a new attribute is created on
				// each call.
				specialEditor = new ComplexTypeEditorAttribute();
			}
			
			return specialEditor;
		}
		#endregion
	}
}
