/*
 * Holds one theme variable's name, raw Value, resolved DefinedValue, type and flags, all of which
 * ThemeEditValuesSearcher reads and rewrites. Clone copies all nine properties into a new
 * instance; the searcher builds its link table from such clones, so expansion leaves the caller's
 * variables unchanged.
 */
using TorveNor;
using System;

namespace TorveNor.ServiceLayer.Services.Theme
{
    public class ThemeVariable : ICloneable
    {
        public string FullName { get; set; }
        public string Value { get; set; }
        public string DefinedValue { get; set; }
        public bool IsPicked { get; set; }
        public bool IsImported { get; set; }
        public string ImportedFrom { get; set; }
        public bool IsChanged { get; set; }
        public bool IsSystem { get; set; }
        public ThemeVariableType Type { get; set; }

        public object Clone()
        {
            return new ThemeVariable { FullName = FullName, Value = Value, DefinedValue = DefinedValue, IsPicked = IsPicked, Type = Type, IsChanged = IsChanged, IsImported = IsImported, ImportedFrom = ImportedFrom, IsSystem = IsSystem };
        }
    }
}
