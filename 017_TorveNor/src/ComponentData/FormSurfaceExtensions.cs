/*
 * Extension methods that walk a form's component tree and look up components on a surface. The
 * container walks are recursive, and the visibility filter uses IsParentVisible to check every
 * ancestor container. The surface lookups go through the surface's own FilterChildren, and the ID
 * and predicate searches are built on top of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace TorveNor.ComponentData
{
    public static class FormSurfaceExtensions
    {
        /// <summary>
        /// Depth-first and pre-order: each child is yielded before its own descendants. For
        /// example, a container holding A (a container with B) and then C yields A, B, C. A null
        /// container yields nothing, and the starting container itself is never yielded.
        /// </summary>
        public static IEnumerable<IFormComponent> EnumerateChildren(this IFormContainer container)
        {
            if (container == null)
            {
                yield break;
            }
            foreach (IFormComponent child in container.Children)
            {
                yield return child;
                if (child is IFormContainer container2)
                {
                    foreach (IFormComponent child2 in container2.EnumerateChildren())
                    {
                        yield return child2;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only components that are SilverFormComponentBase instances, are visible themselves
        /// and have a visible chain of containers above them. Any other T match is dropped, because
        /// the null-conditional comparison against true is false.
        /// </summary>
        public static IEnumerable<T> EnumerateVisibleChildren<T>(this IFormContainer container)
        {
            return from child in container.EnumerateChildren().OfType<T>()
                   where (child as SilverFormComponentBase)?.IsComponentVisible == true && (child as SilverFormComponentBase)?.IsParentVisible() == true
                   select child;
        }

        /// <summary>
        /// Yields the component itself first, then all of its descendants when it is a container.
        /// </summary>
        public static IEnumerable<IFormComponent> EnumerateChildrenAndSelf(this IFormComponent component)
        {
            if (component == null)
            {
                yield break;
            }
            yield return component;
            if (!(component is IFormContainer container))
            {
                yield break;
            }
            foreach (IFormComponent child in container.EnumerateChildren())
            {
                yield return child;
            }
        }

        /// <summary>
        /// Filtering is left to the surface's FilterChildren, so which components are reached
        /// depends on that method. A null surface yields an empty sequence.
        /// </summary>
        public static IEnumerable<T> EnumerateChildren<T>(this IFormSurface surface)
        {
            if (surface == null)
            {
                yield break;
            }
            foreach (IFormComponent child in surface.FilterChildren(x => x is T))
            {
                yield return (T)child;
            }
        }

        /// <summary>
        /// Returns the first component whose ComponentId matches exactly, or default(T) when none
        /// matches.
        /// </summary>
        public static T GetControlByComponentId<T>(this IFormSurface surface, string componentId) where T : IFormComponent
        {
            return surface.EnumerateChildren<T>().FirstOrDefault(s => s.ComponentId == componentId);
        }

        public static T FindControl<T>(this IFormSurface surface, Func<T, bool> predicate) where T : IFormComponent
        {
            return surface.EnumerateChildren<T>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// The data name of a component that has one; null for any other component.
        /// </summary>
        public static string GetDataName(this IFormComponent component)
        {
            return (component as ISilverFormDataName)?.DataName;
        }

        /// <summary>
        /// True when every container above the component is visible; a component without a
        /// container counts as having a visible parent.
        /// </summary>
        public static bool IsParentVisible(this IFormComponent component)
        {
            // The walk starts at the component's own container, so the component's own visibility
            // is not checked. A null component also returns true.
            for (IFormContainer parent = component?.Container; parent != null; parent = parent.Container)
            {
                if (!parent.IsComponentVisible)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
