/*
 * Exposes a DynamicObject as a cancellable property context, with a root generator bound to this
 * provider.
 */
using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Properties
{
    public sealed class DynamicObjectContextProvider : GeneratorBasedContextProvider
    {
        internal const string DEFAULT_CATEGORY_NAME = "[Dynamic Data]";
        public DynamicObject Target { get; private set; }
        public DynamicObjectContextProvider(DynamicObject target)
        {
            // A null target throws ArgumentNullException.
            if (target == null) throw new ArgumentNullException("target");
            this.Target = target;
            this.RootGenerator = new DynamicObjectRootCategoryGenerator(this);
        }
        /// <summary>
        /// Forwards the new values only while RootGenerator is still a
        /// DynamicObjectRootCategoryGenerator; otherwise the call does nothing.
        /// </summary>
        internal void UpdateValues(ServiceLayer.Services.ContextData.DataPair[] data)
        {
            DynamicObjectRootCategoryGenerator root = RootGenerator as DynamicObjectRootCategoryGenerator;
            if (root != null) root.UpdateValues(data);
        }
        public override bool CanCancel()
        {
            return true;
        }
    }
}
