/*
 * Sizes the children of a stack according to its fill mode and reports the resulting total through
 * the ref size. None keeps each child's desired size. FillOnlyNeeded runs the layout calculation
 * only when a finite size is larger than the sum of desired sizes. Any other mode always fits the
 * children to size. The layout calculation returns new element objects, so callers must use the
 * returned list.
 */
using Welnotec.Designers.Forms.Containers.Internals;
using Welnotec.Designers.Forms.Containers;
using System.Linq;
using System.Collections.Generic;
using ZalvoVia.Mvc.Host.Helpers;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class StackPanel
    {
        public List<LayoutElement> ComputeRequiredSize(ref double size, List<LayoutElement> elements, SilverStackFillMode FillMode)
        {
            // An empty list is returned as it is, and size is left unchanged.
            if (elements.Count == 0)
            {
                return elements;
            }

            var totalSize = elements.Sum(e => e.DesiredSize);
            if(FillMode == SilverStackFillMode.None)
            {
                foreach (var e in elements) e.FinalSize = e.DesiredSize;                
            }
            else  if (FillMode == SilverStackFillMode.FillOnlyNeeded)
            {
                // An infinite size is never handed to the layout calculation. For example, size
                // 500 with desired sizes summing to 300 lays out to 500, while size 200 keeps the
                // desired sizes and reports 300.
                if (!double.IsPositiveInfinity(size) && size > totalSize)
                {
                    elements = LayoutCalculation.DoSizeCalc(size, elements);
                }                
                else
                {
                    foreach (var e in elements) e.FinalSize = e.DesiredSize;
                }
            }
            else 
            {
                // Here the children may also be shrunk. DoSizeCalc throws when size is not
                // positive or when no Resize element exists.
                elements = LayoutCalculation.DoSizeCalc(size, elements);
            }

            // Reports the sum of the final sizes, which can differ from the size requested.
            size = elements.Sum(e => e.FinalSize);
            return elements;
        }
    }
}
