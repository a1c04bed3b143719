/*
 * Lets DesignerThickness values be edited through a DesignerThicknessFacade. Convert turns a
 * thickness into a facade when the editor loads it, and turns a facade back into a thickness when
 * it is saved. GetEditorData gives the editor the facade type name and the Define selection
 * option.
 */
using System;
using System.Collections.Generic;
using DataTypes = TorveNor.Data.DataTypes;
using TorveNor.Design.Properties.Attributes.Internal;

namespace TorveNor.Design.Properties.Attributes
{
	[RuntimeSelectablePropertyEditor]
	public class ThicknessEditorAttribute : ComplexTypeEditorAttribute, IRuntimeSelectablePropertyEditor, IUseOverridenType
	{
		private Log log = new Log(typeof(ThicknessEditorAttribute));
		public ThicknessEditorAttribute()
			: base("ThicknessEditor")
		{

		}

		public override Type TypeOverride { get => typeof(DesignerThicknessFacade); }

		public bool UseOverridenType { get => true; }

		public override object Convert(Type targetType, object value)
		{
			if (value != null)
			{
				if (value.GetType().Equals(typeof(DataTypes.DesignerThickness)))
				{
					DataTypes.DesignerThickness casted = (DataTypes.DesignerThickness)value;
					// UniformValue is the smallest side, and UseUniformValue is true only when all
					// four sides match: 4,4,4,4 gives 4 and true, while 2,5,3,8 gives 2 and false.
					return new DesignerThicknessFacade(casted.Left, casted.Top, casted.Right, casted.Bottom)
					{
						UniformValue = Math.Min(casted.Left, Math.Min(casted.Top, Math.Min(casted.Right, casted.Bottom))),
						UseUniformValue = casted.Left == casted.Top && casted.Left == casted.Right && casted.Left == casted.Bottom
					};
				}
				else if (value.GetType().Equals(typeof(DesignerThicknessFacade)))
				{
					var casted = (DesignerThicknessFacade)value;
					// The facade constructor above takes Left, Top, Right, Bottom, but this
					// thickness constructor takes Top, Right, Bottom, Left, so keep each argument
					// list as written. Any other value passes through unchanged.
					if (casted.UseUniformValue)
						return new DataTypes.DesignerThickness(casted.UniformValue);
					else
						return new DataTypes.DesignerThickness(casted.Top, casted.Right, casted.Bottom, casted.Left);
				}
			}
			return value;
		}

		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			var corner = new Dictionary<string, object>();
			if (member != null)
			{
				if (member.MemberType != null)
				{
					corner[TYPE_NAME_KEY] = typeof(DesignerThicknessFacade).FullName;
				}
			}
			corner[OBJECT_SELECTION_OPTIONS_KEY] = ObjectSelectionOptions.Define;

			return corner;
		}

		public Type[] GetForTypes()
		{
			return new Type[] { typeof(DataTypes.DesignerThickness) };
		}
	}
}
