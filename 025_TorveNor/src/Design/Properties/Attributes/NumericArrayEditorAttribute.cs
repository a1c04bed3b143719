/*
 * Binds numeric array properties to the numeric array editor and tells the editor the element type
 * through the "NumericType" entry.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    public class NumericArrayEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public NumericArrayEditorAttribute() : base("Silverdark.Editors.NumericArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "NumericArrayEditor") { }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var result = new Dictionary<string, object>();
            // member must be non-null, and its MemberType is cast straight to Type.
            Type type = (Type)member.MemberType;

            // Only exact array types match, and each is stored as the enum's int value, so int[]
            // gives (int)NumericArrayType.Integer. Any other type, such as float[] or List<int>,
            // leaves the dictionary empty.
            if (type == typeof(byte[]))
                result["NumericType"] = (int) NumericArrayType.Byte;
            else if (type == typeof(int[]))
                result["NumericType"] = (int) NumericArrayType.Integer;
            else if (type == typeof(long[]))
                result["NumericType"] = (int) NumericArrayType.Long;
            else if (type == typeof(double[]))
                result["NumericType"] = (int) NumericArrayType.Double;
            else if (type == typeof(decimal[]))
                result["NumericType"] = (int) NumericArrayType.Decimal;
            else if (type == typeof(short[]))
                result["NumericType"] = (int) NumericArrayType.Short;

            return result;
        }
    }
}
