/*
 * Forwards description and value requests to one IDataProviderObject. That object is either passed
 * in directly or created from a type and then pointed at a path. Descriptions and values all come
 * from that single target, so the source passed to GetValue is ignored.
 */
using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Runtime;

namespace TorveNor.Utilities.Data {
    internal class DataDescriptionDynamicFactory : DataDescriptionFactory {

        private Type dynamicType;
        private IDataProviderObject target;

        public DataDescriptionDynamicFactory(Type dynamicType, IDataProviderObject target) {
            this.dynamicType = dynamicType;
            this.target = target;
        }

        public DataDescriptionDynamicFactory(Type dynamicType, string path) {
            this.dynamicType = dynamicType;
            // The type must have a public parameterless constructor and must implement
            // IDataProviderObject. Otherwise an exception is thrown before SetPath runs.
            target = Activator.CreateInstance(dynamicType) as IDataProviderObject;
            if (target == null) {
                throw new Exception("Could not create target");
            }
            target.SetPath(path);
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType) {
            return ArrayUtilities.IsNotEmpty(target.GetSubItems());
        }
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType) {
            return target.GetSubItems();
        }
        internal override Object GetValue(Object source, string member, bool throwError = true) {
            return target.GetValue(member);
        }
        /// <summary>
        /// This parameter shadows the field. The object passed in is returned unchanged, so a write
        /// has no effect on it.
        /// </summary>
        internal override object SetValue(object target, string member, object value) {
            return target;
        }
    }
}
