/*
 * Picks components of a given type out of a form surface and merges the outcome names they report
 * into one array without repeats, in first-seen order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Containers
{
    internal static class FormSurfaceExtenders
    {
        public static IEnumerable<T> FilterChildren<T>(this IFormSurface surface)
        {
            // As an iterator, this check runs only when enumeration starts, and a null surface
            // then yields an empty sequence.
            if(surface == null) yield break;
            foreach (IFormComponent component in surface.FilterChildren(new Predicate<IFormComponent>(delegate (IFormComponent x)
            {
                return x is T;
            })))
            {
                // T is unconstrained, so the cast goes through object; the predicate already
                // ensured the component is a T.
                yield return (T)(object)component;
            }
        }

        internal static string[] GetOutcomes(this IFormSurface surface)
        {
            IEnumerable<ISilverFormOutcomePathProvider> children = surface.FilterChildren<ISilverFormOutcomePathProvider>();
            List<string> names = new List<string>();
            foreach (ISilverFormOutcomePathProvider provider in children ?? Array.Empty<ISilverFormOutcomePathProvider>())
            {
                string[] outcomeNames = provider.PossibleOutcomeNames;
                // Providers reporting null or no names add nothing.
                if (outcomeNames == null || outcomeNames.Length == 0)
                {
                    continue;
                }
                foreach (string path in outcomeNames)
                {
                    // Drops repeats but keeps first-seen order: Approve, Reject from one provider
                    // and Reject, Escalate from the next give Approve, Reject, Escalate.
                    if (!names.Contains(path))
                    {
                        names.Add(path);
                    }
                }
            }
            return names.ToArray();
        }
    }
}
