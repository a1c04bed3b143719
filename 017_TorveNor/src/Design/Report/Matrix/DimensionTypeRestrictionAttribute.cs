using System;

namespace TorveNor.Design.Report.Matrix
{
    /// <summary>
    /// Limits a matrix dimension to fields of the given type: the designer offers the dimension
    /// only for such fields. A dimension without the attribute fits fields of any type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class DimensionTypeRestrictionAttribute : Attribute
    {
        public DimensionTypeRestrictionAttribute(Type restrictedType)
        {
            this.RestrictedType = restrictedType;
        }

        public Type RestrictedType { get; private set; }
    }
}
