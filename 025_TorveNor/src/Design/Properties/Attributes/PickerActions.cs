/*
 * Flags and visibility options for pickers; the two Flags enums combine bits with bitwise OR.
 */
namespace TorveNor.Design.Properties.Attributes {
    [System.FlagsAttribute()]
    public enum PickerActions : int {
        None = 0,
        Pick = 1,
        Reset = 2,
        Edit = 4,
        Create = 8,
        /// <summary>
        /// Default is 3, which is Pick (1) plus Reset (2).
        /// </summary>
        Default = 3,
        /// <summary>
        /// All is 15, which sets all four action bits: 1, 2, 4 and 8.
        /// </summary>
        All = 15,
    }
    public enum PickerEntityVisibility : int {
        [System.ComponentModel.Description("Visible Entities")]
        Visible = 0,
        [System.ComponentModel.Description("All Entities")]
        All = 1,
    }
    public enum PickerFolderVisibility : int {
        [System.ComponentModel.Description("Visible Folders")]
        Visible = 0,
        [System.ComponentModel.Description("All Folders")]
        All = 1,
    }
    [System.FlagsAttribute()]
    public enum PickerFolders : int {
        None = 0,
        Recent = 1,
        Favorites = 2,
        Root = 4,
        Parent = 8,
        Current = 16,
        Shared = 32,
        All = 64,
        /// <summary>
        /// DefaultShow is 95 = 64+16+8+4+2+1, so it includes every bit except Shared (32).
        /// </summary>
        DefaultShow = 95,
        /// <summary>
        /// DefaultExpand is 22 = 16+4+2, which is Current, Root and Favorites.
        /// </summary>
        DefaultExpand = 22,
    }
}
