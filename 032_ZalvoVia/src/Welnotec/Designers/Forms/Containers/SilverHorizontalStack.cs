/*
 * Exports a horizontal stack for printing by exporting each child in order and placing the results
 * side by side.
 */
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Properties;

namespace Welnotec.Designers.Forms.Containers
{
    public sealed class SilverHorizontalStack : SilverStackBase, IPrintExport
    {


        public ExportElement Export(PrintExportContext context)
        {
            // Null entries and children that are not IPrintExport are skipped. A child whose
            // export returns null adds nothing, so the stack may hold fewer elements than
            // Children. With no usable children, an empty stack is still returned.
            IEnumerable<IPrintExport> children = Children
                .Where(c => c != null)
                .Select(c => c.Child)
                .OfType<IPrintExport>();

            List<ExportElement> childExportElements = new List<ExportElement>();
            foreach (IPrintExport child in children)
            {
                var exportElement = child.Export(context);
                if (exportElement != null)
                {
                    childExportElements.Add(exportElement);
                }
            }

            ExportElement export = new ExportLayoutStackHorizontal()
            {
                Children = childExportElements.ToArray()
            };

            return export;
        }
    }
}
