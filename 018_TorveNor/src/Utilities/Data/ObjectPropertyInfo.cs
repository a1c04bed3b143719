using System;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Maps Property Info into a JSON saveable entity
    /// </summary>
    public class ObjectPropertyInfo
    {
        public String Name { get; set; }

        public String DisplayName { get; set; }

        public DecisionsType Type { get; set; }

        public bool IsList { get; set; }

        public bool CanRead { get; set; }

        public bool CanWrite { get; set; }

        // Indicates whether the property should be hidden for mapping.
        public bool IsHiddenForMapping { get; set; }

        // Indicates whether the property should be hidden for merge.
        public bool IsHiddenForMerge { get; set; }

        // e.g. [General, Email]
        public String[] CategoryPath { get; set; }

        // Indicates the display order of the property (usually when CategoryPath is not used)
        public int SortIndex { get; set; }

        public TorveNor.Design.Properties.PropertyEditorAttribute EditorAttribute { get; set; }
    }
}
