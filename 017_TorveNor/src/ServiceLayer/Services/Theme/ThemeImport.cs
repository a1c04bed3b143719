/*
 * Records an import's source, its line text and whether it is a system import. Clone copies all
 * three into a new instance, and ImportedFrom defaults to an empty string.
 */
using TorveNor;
using System;

namespace TorveNor.ServiceLayer.Services.Theme
{
    public class ThemeImport : ICloneable
    {
        public string ImportedFrom { get; set; } = "";
        public string ImportedLine { get; set; }
        public bool IsSystem { get; set; }

        public object Clone()
        {
            return new ThemeImport {ImportedFrom = ImportedFrom, ImportedLine = ImportedLine, IsSystem = IsSystem };
        }
    }
}
