using System.Collections;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit.DataDefinitions
{
    /// <summary>
    /// Points at a list property of an open editing context (and at one item of it by index), and
    /// reads and changes that list through the context provider.
    /// </summary>
    [DataContract]
    public class ArrayEditingContext
    {
        [DataMember]
        public string ContextId { get; set; }

        [DataMember]
        public string[] PropertyPath { get; set; }

        [DataMember]
        public int? Index { get; set; }

        public void Deconstruct(out string contextId, out string[] propertyPath, out int? index)
        {
            contextId = ContextId;
            propertyPath = PropertyPath;
            index = Index;
        }

        private IContextProvider Provider
        {
            get { return ContextProviderRegistration.Get(ContextId, true); }
        }

        /// <summary>
        /// Adds an item at the end of the list; the new item becomes the one this context points at.
        /// </summary>
        public object AddValue()
        {
            IContextProvider provider = Provider;
            int index = provider.AddValue(PropertyPath, null);
            Index = index;
            return provider.GetValue(PropertyPath, index);
        }

        public T GetItem<T>() where T : class
        {
            if (Index == null)
            {
                return null;
            }
            return Provider.GetValue(PropertyPath, Index.Value) as T;
        }

        public void SetItemValue(object value)
        {
            Provider.SetValue(PropertyPath, Index ?? 0, value);
        }

        public T[] GetList<T>()
        {
            return (Provider.GetValue(PropertyPath) as IEnumerable)?.OfType<T>().ToArray();
        }

        public void SetList<T>(T[] list)
        {
            Provider.SetValue(PropertyPath, list);
        }

        public void RemoveValue(int index)
        {
            Provider.RemoveValue(PropertyPath, index);
        }
    }
}
