/*
 * Lets a designer edit a DesignerColor array as an array of wrapper objects that each hold one
 * color. Convert maps in both directions between the stored array and the wrapper array.
 * GetEditorData tells the editor to use the wrapper type whenever a member type is known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;


namespace TorveNor.Design.Properties.Attributes
{
	
	public class ColorPickerArrayEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor, Internal.IUseOverridenType
	{
		public override Type TypeOverride => typeof(ColorPickerFacadeForColorPickerArray);

		public bool UseOverridenType => true;

		/// <summary>
		/// Only exact runtime types match, so null and every other value come back unchanged. For
		/// example, two colors become two wrappers in the same order, and converting them back
		/// gives the two colors again.
		/// </summary>
		public override object Convert(Type targetType, object value)
		{
			if (value != null)
			{
				// DB => Designer
				if (value.GetType().Equals(typeof(DesignerColor[])))
				{
					return ((DesignerColor[])value).Select(s => new ColorPickerFacadeForColorPickerArray { Color = s }).ToArray();
				}
				// Designer => DB
				else if (value.GetType().Equals(typeof(ColorPickerFacadeForColorPickerArray[])))
				{
					return (value as ColorPickerFacadeForColorPickerArray[]).Select(s => s.Color).ToArray();
				}
			}
			return value;
		}

		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			Dictionary<string, object> data = base.GetEditorData(target, member);

			if(member != null && member.MemberType != null)
			{
				data["TypeName"] = typeof(ColorPickerFacadeForColorPickerArray).FullName;
			}

			return data;
		}

		public Type[] GetForTypes()
		{
			return new[] { typeof(DesignerColor[]) };
		}

		Log log = new Log(typeof(ColorPickerArrayEditorAttribute));
	}

	/// <summary>
	/// Serializable wrapper, so each array element is edited as an object with a single Color
	/// member.
	/// </summary>
	[DataContract]
	public class ColorPickerFacadeForColorPickerArray
	{
		[DataMember]
		public DesignerColor Color { get; set; }

		public override string ToString()
		{
			return string.Format("{0}", Color);
		}
	}
}
