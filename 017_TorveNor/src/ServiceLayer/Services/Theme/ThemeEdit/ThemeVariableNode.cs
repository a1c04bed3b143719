namespace TorveNor.ServiceLayer.Services.Theme.ThemeEdit
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A theme variable as a node of the editor tree. Path is the full name without its leading
    /// '@', split on '-'; for example "@button-primary-color" gives "button", "primary", "color".
    /// Name is the part shown under the current category.
    /// </summary>
    public class ThemeVariableNode : ThemeVariable
    {
        public ThemeVariableNode()
        {
            Path = new List<string>();
        }

        public ThemeVariableNode(ThemeVariable variable)
        {
            FullName = variable.FullName;
            Value = variable.Value;
            DefinedValue = variable.DefinedValue;
            IsPicked = variable.IsPicked;
            IsImported = variable.IsImported;
            ImportedFrom = variable.ImportedFrom;
            IsChanged = variable.IsChanged;
            IsSystem = variable.IsSystem;
            Type = variable.Type;
            Path = (FullName ?? "").TrimStart('@').Split('-').ToList();
            Name = FullName;
        }

        public string Name { get; set; }

        public List<string> Path { get; set; }

        /// <summary>
        /// Copies the fields and the path list, so edits to the clone do not reach the original.
        /// </summary>
        public new object Clone()
        {
            return new ThemeVariableNode((ThemeVariable)base.Clone()) { Name = Name, Path = new List<string>(Path ?? new List<string>()) };
        }
    }
}
