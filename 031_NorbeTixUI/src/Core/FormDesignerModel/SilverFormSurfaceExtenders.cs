/*
 * Lazily yields the surface's children that are of type T, cast to T, by passing a type test to
 * the surface's own FilterChildren; a null surface yields nothing.
 */
using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public static class SilverFormSurfaceExtenders
    {
        public static IEnumerable<T> FilterChildren<T>(this ISilverFormSurface surface)
        {

            if (surface != null)
            {
                foreach (ISilverFormComponent loopComponent in surface.FilterChildren(x => x is T))
                {
                    yield return (T)loopComponent;
                }
            }
        }
    }
}
