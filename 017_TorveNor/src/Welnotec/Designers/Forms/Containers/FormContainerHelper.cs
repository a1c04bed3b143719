using NorbeTix.UI.Forms;
using System.Collections.Generic;
using System.Reflection;

namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Lookups over the child entries of a container, shared by the container types.
    /// </summary>
    public static class FormContainerHelper
    {
        /// <summary>
        /// Index of the entry holding the component with this id, or -1.
        /// </summary>
        public static int FindChildIndex<T>(IList<T> children, string componentId) where T : SilverContainerChildInfo
        {
            for (int i = 0; i < children.Count; i++)
            {
                if ((children[i]?.Child as IFormComponent)?.ComponentId == componentId)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Index of the entry holding this component, or -1.
        /// </summary>
        public static int FindChildIndex<T>(IList<T> children, IFormComponent child) where T : SilverContainerChildInfo
        {
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i] != null && ReferenceEquals(children[i].Child, child))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The entry holding this component, or null.
        /// </summary>
        public static T FindChild<T>(IList<T> children, IFormComponent child) where T : SilverContainerChildInfo
        {
            int index = FindChildIndex(children, child);
            return index < 0 ? null : children[index];
        }

        /// <summary>
        /// The component put in place of another takes over its id, so rules and mappings that
        /// name the old component find the new one.
        /// </summary>
        public static void ReplaceComponentId(IFormComponent child, IFormComponent newChild)
        {
            if (child == null || newChild == null)
                return;
            PropertyInfo idProperty = newChild.GetType().GetProperty("ComponentId");
            idProperty?.SetValue(newChild, child.ComponentId);
        }
    }
}
