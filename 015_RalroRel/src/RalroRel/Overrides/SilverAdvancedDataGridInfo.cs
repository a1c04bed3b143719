using Welnotec.Components;

namespace RalroRel.Overrides
{
    /// <summary>
    /// Settings for an advanced data grid, identified by its component id.
    /// </summary>
    public class SilverAdvancedDataGridInfo
    {
        public string ComponentId { get; set; }
        public AdvancedDataGridMode GridMode { get; set; }
        public PreviewDisplayMode PreviewMode { get; set; }
        public string FolderId { get; set; }
        public bool ShowPreview { get; set; }
        public bool AutoSelectFirstRow { get; set; }
    }
}
