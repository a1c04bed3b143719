/*
 * Generates C# source text for two switch-based members, SetValueFast and GetValueFast, which
 * write or read a type's own data members by name. The member list is taken once from
 * DataUtilities, and each eligible member becomes one case in each method. The emitted code refers
 * to members through this, so it compiles only inside the body of that type. isOverride decides
 * whether the pair overrides a base implementation or starts as virtual.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Net.Mail;
using TorveNor.ServiceLayer;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Logging;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data.ObjectComparison;

namespace TorveNor.Utilities.Data.FastAccessor    
{
    public class FastAccessor
    {
        public static string GetFastAccessCode(Type t, bool isOverride)
        {
            // Nested and non-public types get no code; the method returns null for them.
            if (t.IsNested || !t.IsPublic)
                return null;
            StringBuilder sb = new StringBuilder();
            DataMemberAccessor[] accessors = DataUtilities.GetDataMemberAccessorsForClass(t, true, false, false);

            // The ___UniqueName suffix keeps the parameter from colliding with a member name that
            // a case assigns to.
            sb.AppendLine("    public " + (isOverride ? "override" : "virtual") + " bool SetValueFast(string name, object value___UniqueName)");
            sb.AppendLine("    {");
            sb.AppendLine("       switch (name)");
            sb.AppendLine("       {");
            sb.AppendLine("       ");
            foreach (DataMemberAccessor acc in accessors)
            {
                // Generic, generic-definition and read-only members get no setter case, and enums
                // and arrays are skipped next; such names fall through to the final base call or
                // to false.
                if (acc.DataType.IsGenericType || acc.DataType.IsGenericTypeDefinition || !acc.CanWrite)
                    continue;
                if (acc.DataType.IsEnum || acc.DataType.IsArray)
                    continue;
                // Only members declared on t itself get cases; inherited members are reached only
                // through the base call emitted when isOverride is true.
                if (acc.DeclaringType != t)
                    continue;
                // For a writable int Count this emits: case nameof(Count): if (value___UniqueName
                // != null) this.Count= (System.Int32)value___UniqueName; return true;
                sb.AppendLine("          case nameof(" + acc.Name + "): ");
                if (acc.DataType.IsPrimitive || acc.DataType.IsValueType)
                {
                    if (acc.DataType.IsNullable())
                    {
                        sb.AppendLine("             if (value___UniqueName != null)");
                        sb.AppendLine("                 this." + acc.Name + "= (" + acc.DataType.GenericTypeArguments[0].FullName + "?)value___UniqueName;");
                        sb.AppendLine("             else");
                        sb.AppendLine("                 this." + acc.Name + "= null;");
                    }
                    else
                    {
                        // A null input leaves a value-type member unchanged and still returns
                        // true. The unboxing cast throws InvalidCastException unless the boxed
                        // value is exactly that type, for example a boxed long for an int member.
                        sb.AppendLine("             if (value___UniqueName != null)");
                        sb.AppendLine("                 this." + acc.Name + "= (" + acc.DataType.FullName + ")value___UniqueName;");
                    }
                }
                else
                {
                    // Reference members use as, so a value of the wrong type is stored as null
                    // instead of throwing.
                    sb.AppendLine("             this." + acc.Name + "= value___UniqueName as " + acc.DataType.FullName + ";");
                }
                sb.AppendLine("          return true;");
            }

            sb.AppendLine("       ");
            sb.AppendLine("       ");
            sb.AppendLine("       ");
            sb.AppendLine("       }");
            // With isOverride, unknown names go to the base implementation; otherwise the method
            // is the virtual root and reports false.
            if (isOverride)
                sb.AppendLine("       return base.SetValueFast(name, value___UniqueName);");
            else
                sb.AppendLine("       return false;");
            sb.AppendLine("    }");
            sb.AppendLine("    public " + (isOverride ? "override" : "virtual") + " bool GetValueFast(string name, out object accessResultValue___UniqueName)");
            sb.AppendLine("    {");
            sb.AppendLine("       accessResultValue___UniqueName = null;");
            sb.AppendLine("       switch (name)");
            sb.AppendLine("       {");
            sb.AppendLine("       ");
            foreach (DataMemberAccessor acc in accessors)
            {
                // The getter does not check CanWrite, so read-only members still get a case here;
                // generic, enum and array members are again skipped.
                if (acc.DataType.IsGenericType || acc.DataType.IsGenericTypeDefinition)
                    continue;
                if (acc.DataType.IsEnum || acc.DataType.IsArray)
                    continue;
                if (acc.DeclaringType != t)
                    continue;
                sb.AppendLine("          case nameof(" + acc.Name + "): ");
                sb.AppendLine("             accessResultValue___UniqueName = " + acc.Name + ";");
                sb.AppendLine("          return true;");
            }

            sb.AppendLine("       ");
            sb.AppendLine("       ");
            sb.AppendLine("       }");
            if (isOverride)
                sb.AppendLine("       return base.GetValueFast(name, out accessResultValue___UniqueName);");
            else
                sb.AppendLine("       return false;");
            sb.AppendLine("    }");

            return sb.ToString();
        }
    }
}
