/*
 * Builds the print export for a vertical stack. Each child that implements IPrintExport is
 * exported in list order. Null results are dropped, and the remaining elements become the children
 * of an ExportLayoutStackVertical.
 */
using TorveNor.Design.Page;
using TorveNor.Design.Page.Layouts;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Designers.Forms.Containers
{
    public class SilverVerticalStack : SilverStackBase, IPrintExport
    {
        public ExportElement Export(PrintExportContext context)
        {
            // Null entries in Children are skipped, and children that cannot be exported are
            // ignored.
            var printExportChildren = Children.Where(c => c != null).Select(c => c.Child).OfType<IPrintExport>();
            var childrenPages = new List<ExportElement>();
            foreach (var child in printExportChildren)
            {
                var childPage = child.Export(context);
                if (childPage != null)
                {
                    childrenPages.Add(childPage);
                }
            }

            ExportLayoutStack ret = new ExportLayoutStackVertical();
            ret.Children = childrenPages.ToArray();

            return ret;
        }
    }
}
