/*
 * Pairs a context provider with one property node, so an editor can read the node's path, name and
 * editor class. It can also look up the node's configuration values without holding the node
 * itself.
 */
using System;
using TorveNor.Design.Properties;
namespace NorbeTix.UI.Controls.PropertyGrid
{
    public sealed class PropertyEditorContextWrapper
    {
        public PropertyNodeInformation EditorContext { get; private set; }
        public String[] PropertyPath
        {
            get
            {
                // Null when no node information was supplied; GetConfigurationData relies on this
                // path to address the provider.
                return this.EditorContext != null ? EditorContext.NodePath : null;
            }
        }
        public String PropertyName
        {
            get
            {
                return this.EditorContext != null ? EditorContext.PropertyNode.Name : null;
            }
        }
        public String EditorClassName
        {
            get
            {
                return this.EditorContext != null ? EditorContext.PropertyNode.EditorClassName : null;
            }
        }

        public IContextProvider ContextProvider { get; private set; }

        public PropertyEditorContextWrapper(IContextProvider contextProvider, PropertyNodeInformation nodeInformation)
        {
            this.ContextProvider = contextProvider;
            this.EditorContext = nodeInformation;
        }


        /// <summary>
        /// This is a helpful function to read configuration data from the IContextProvider without exposing the internal data
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataKey"></param>
        /// <returns></returns>
        public T GetConfigurationData<T>(string dataKey)
        {
            // A missing node or provider yields default(T), for example 0 for int or false for
            // bool, instead of a provider call.
            if (this.EditorContext == null || this.ContextProvider == null)
                return default(T);

            return this.ContextProvider.GetEditorConfigurationValue<T>(this.PropertyPath, dataKey);
        }
    }
}
