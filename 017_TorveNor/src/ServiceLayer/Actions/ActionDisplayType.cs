namespace TorveNor.ServiceLayer.Actions
{
    /// <summary>
    /// Primary is 0, so an unset value counts as primary.
    /// </summary>
    public enum ActionDisplayType
    {
        Primary,
        Secondary,
        None,
        /// <summary>Listed only under the All actions button.</summary>
        AllOnly,
        /// <summary>Shown as its own button only, never under All.</summary>
        PrimaryOnly,
        /// <summary>The group of the actions the user picked.</summary>
        Selected,
        /// <summary>Never shown as a button.</summary>
        Hidden,
        /// <summary>No display choice of its own; the bar places it.</summary>
        Default,
        /// <summary>Shown as a minor (low-emphasis) button.</summary>
        Minor,
        /// <summary>Shown as a cancel button.</summary>
        Cancel
    }
}
