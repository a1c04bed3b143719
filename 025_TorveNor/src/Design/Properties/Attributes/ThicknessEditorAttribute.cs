/*
 * Runtime-selectable editor for DesignerThickness values that edits them through
 * DesignerThicknessFacade, which holds per-side values plus a uniform value and a flag. Convert
 * maps a thickness to a facade and back. GetEditorData names the facade type and asks for the
 * Define selection option.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor.Utilities.Validation;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class ThicknessEditorAttribute : ComplexTypeEditorAttribute, IRuntimeSelectablePropertyEditor, Internal.IUseOverridenType
    {
        Log log = new Log(typeof(ThicknessEditorAttribute));

        public override Type TypeOverride
        {
            get
            {
                return typeof(DesignerThicknessFacade);
            }
        }

        public bool UseOverridenType
        {
            get
            {
                return true;
            }
        }

        public override object Convert(Type targetType, object value)
        {
            if (value != null)
            {
                if (value.GetType().Equals(typeof(DesignerThickness)))
                {
                    DesignerThickness dt = (DesignerThickness)value;
                    // The facade is built from the sides in Left, Top, Right, Bottom order.
                    DesignerThicknessFacade dtf = new DesignerThicknessFacade(dt.Left, dt.Top, dt.Right, dt.Bottom);
                    // UniformValue is the smallest side, and the flag is set only when all four
                    // sides match. Sides 2,4,2,4 give 2 and false, while sides 3,3,3,3 give 3 and
                    // true.
                    dtf.UniformValue = Math.Min(dt.Left, Math.Min(dt.Top, Math.Min(dt.Right, dt.Bottom)));
                    dtf.UseUniformValue = dt.Left == dt.Top && dt.Left == dt.Right && dt.Left == dt.Bottom;
                    return dtf;
                }
                if (value.GetType().Equals(typeof(DesignerThicknessFacade)))
                {
                    DesignerThicknessFacade dtf = (DesignerThicknessFacade)value;
                    // With the flag set, only UniformValue is used and the four side values are
                    // dropped. Otherwise the sides are passed in Top, Right, Bottom, Left order.
                    if(dtf.UseUniformValue) return new DesignerThickness(dtf.UniformValue);
                    return new DesignerThickness(dtf.Top, dtf.Right, dtf.Bottom, dtf.Left);
                }
            }
            return value;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> returnValues = new Dictionary<string, object>();
            try
            {
                // Any failure here is logged, and building the dictionary continues.
                if (member != null && member.MemberType != null)
                {
                    returnValues["TypeName"] = typeof(DesignerThicknessFacade).FullName;
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }
            // Added even when member is null or the type name step fails.
            returnValues["ObjectSelectionOptions"] = ObjectSelectionOptions.Define;
            return returnValues;
        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(DesignerThickness) };
        }
    }
}
