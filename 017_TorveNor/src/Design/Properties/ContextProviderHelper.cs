/*
 * Reports whether an object has at least one writable property that is not hidden for that object,
 * using the data member accessors of its class. A writable property with no hidden attributes
 * counts at once. One with hidden attributes counts when any of those attributes says it is not
 * hidden for this object and target.
 */
using System.Linq;
using TorveNor.Utilities.Data;
using System.Reflection;

namespace TorveNor.Design.Properties
{
    public static class ContextProviderHelper
    {
        public static bool HasProperties(object o)
        {
            bool hasProperties = false;

            // o must not be null, because its runtime type is read here.
            Utilities.Data.DataMemberAccessor[] accessors =
            DataUtilities.GetDataMemberAccessorsForClass(o.GetType());

            foreach (Utilities.Data.DataMemberAccessor accessor in accessors)
            {
                if (accessor.IsProperty && accessor.CanWrite)
                {
                    var hiddenAttributes = accessor.GetCustomAttributes(typeof(AbstractPropertyHiddenAttribute), true);
                    if (hiddenAttributes != null && hiddenAttributes.Length != 0)
                    {
                        // The loops go on after a match; the flag is only ever set to true, never
                        // back to false.
                        foreach (AbstractPropertyHiddenAttribute hiddenAttribute in hiddenAttributes.OfType<AbstractPropertyHiddenAttribute>())
                        {
                            if (!hiddenAttribute.IsHidden(o, accessor.Target))
                                hasProperties = true;
                        }
                    }
                    else
                    {
                        hasProperties = true;
                    }
                }
            }
            
            return hasProperties;
        }
    }
}
