/*
 * Lets a designer edit a DesignerCornerRadius through a facade object that holds separate corner
 * values and a uniform option. Convert turns the stored radius into a facade and turns the edited
 * facade back into a radius. GetEditorData points the editor at the facade type and always sets
 * the selection option to Define.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties.Attributes.Internal;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
	[RuntimeSelectablePropertyEditor]
	public class CornerRadiusEditorAttribute : ComplexTypeEditorAttribute, IUseOverridenType, IRuntimeSelectablePropertyEditor
	{
		public override Type TypeOverride => typeof(DesignerCornerRadiusFacade);

		public bool UseOverridenType => true;

		public override bool ValidateType => false; // Facade will never be correct

		/// <summary>
		/// Null and values of any type other than the two handled here pass through untouched.
		/// </summary>
		public override object Convert(Type targetType, object value)
		{
			if (value != null)
			{
				if (value.GetType().Equals(typeof(Data.DataTypes.DesignerCornerRadius)))
				{
					// DB => designer model object (facade)
					DesignerCornerRadius radius = (DesignerCornerRadius)value;
					return new DesignerCornerRadiusFacade(radius.TopLeft, radius.TopRight, radius.BottomRight, radius.BottomLeft);
				}
				else if (value.GetType().Equals(typeof(DesignerCornerRadiusFacade)))
				{
					// designer model object (facade) => DB object
					DesignerCornerRadiusFacade facade = (DesignerCornerRadiusFacade)value;

					DesignerCornerRadius radius;
					// When UseUniformValue is set, only UniformValue is used and the four corner
					// fields are ignored.
					if (facade.UseUniformValue)
					{
						radius = new DesignerCornerRadius(facade.UniformValue);
					}
					else
					{
						radius = new DesignerCornerRadius(facade.BottomLeft, facade.BottomRight, facade.TopLeft, facade.TopRight);
					}
					return radius;
				}
			}

			return value;
		}

		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			// This starts from an empty dictionary rather than the base data, so only the keys set
			// here reach the editor.
			Dictionary<string, object> data = new Dictionary<string, object>();

			if (member != null && member.MemberType != null)
			{
				data[TYPE_NAME_KEY] = typeof(DesignerCornerRadiusFacade).FullName;
			}

			data[OBJECT_SELECTION_OPTIONS_KEY] = ObjectSelectionOptions.Define;

			return data;
		}

		public Type[] GetForTypes()
		{
			return new[] { typeof(Data.DataTypes.DesignerCornerRadius) };
		}

		Log log = new Log(typeof(CornerRadiusEditorAttribute));
	}
}
