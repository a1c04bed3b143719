/*
 * Adapts an IDataProviderObject to the DataDescriptionFactory contract. Sub-descriptions and
 * member reads come from one held target, while writes go to whatever object the caller passes in.
 * A target built from the dynamic type gets its path and tag before any use.
 */
using System;
using System.Data;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using Serilog;

namespace TorveNor.Utilities.Data
{
    internal class DataDescriptionDynamicFactory : DataDescriptionFactory
    {
        Type dynamicType;
        IDataProviderObject target;

        public DataDescriptionDynamicFactory(Type dynamicType, IDataProviderObject target)
        {
            this.dynamicType = dynamicType;
            this.target = target;
        }

        /// <summary>
        /// Builds the target with the type's parameterless constructor. If the new object is not an
        /// IDataProviderObject, the as-cast yields null and a LoggedException is thrown before
        /// SetPath and SetTag run.
        /// </summary>
        public DataDescriptionDynamicFactory(Type dynamicType, string path, string tag)
        {
            this.dynamicType = dynamicType;
            this.target = Activator.CreateInstance(dynamicType) as IDataProviderObject;

            if (this.target == null)
            {
                throw new LoggedException("Could not create target");
            }

            this.target.SetPath(path);
            this.target.SetTag(tag);
        }

        /// <summary>
        /// True when the target reports at least one sub-item; the description type plays no part
        /// here or in GetDescriptions.
        /// </summary>
        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            return ArrayUtilities.IsNotEmpty(this.target.GetSubItems());
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            return target.GetSubItems();
        }

        /// <summary>
        /// Reads the member from the held target, so source and throwError have no effect.
        /// </summary>
        internal override object GetValue(object source, string member, bool throwError = true)
        {
            return ((IDataProviderObject)this.target).GetValue(member);
        }

        /// <summary>
        /// The parameter hides the field: the value is written to the passed object, which must
        /// implement IDataProviderObject, and that same object is returned.
        /// </summary>
        internal override object SetValue(object target, string member, object value)
        {
            (target as IDataProviderObject).SetValue(
                member,
                value);
            return target;
        }

        /// <summary>
        /// A new instance of the dynamic type, made with its parameterless constructor; args are
        /// ignored.
        /// </summary>
        internal override object CreateInstance(params object[] args)
        {
            return Activator.CreateInstance(this.dynamicType);
        }

        internal override object GetDefaultValue()
        {
            return null;
        }
    }
}
