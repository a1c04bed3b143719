/*
 * Sets up a numeric array editor and tells it the element type of the edited member by mapping the
 * member's array type to a numeric code.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
	public class NumericArrayEditorAttribute : PropertyEditorDataProviderAttribute
	{
		#region Constructors

		public NumericArrayEditorAttribute()
            : base("Silverdark.Editors.NumericArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "NumericArrayEditor")
		{

		}

		#endregion

		#region Methods

		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			Dictionary<string, object> output = new Dictionary<string, object>();

			// The codes run 0 to 5 for byte, short, int, long, double and decimal arrays, so an
			// int[] property yields NumericType 2. MemberType must be a Type, or the cast throws.
			if ((Type)member.MemberType == typeof(byte[]))
			{
				output["NumericType"] = 0;
			}
			else if ((Type)member.MemberType == typeof(short[]))
			{
				output["NumericType"] = 1;
			}
			else if ((Type)member.MemberType == typeof(int[]))
			{
				output["NumericType"] = 2;
			}
			else if ((Type)member.MemberType == typeof(long[]))
			{
				output["NumericType"] = 3;
			}
			else if ((Type)member.MemberType == typeof(double[]))
			{
				output["NumericType"] = 4;
			}
			else if ((Type)member.MemberType == typeof(decimal[]))
			{
				output["NumericType"] = 5;
			}

			// Any other type, such as float[] or List<int>, returns an empty dictionary with no
			// NumericType key.
			return output;
		}
		#endregion
	}
}
