namespace Welnotec.Components
{
    /// <summary>
    /// Names of the property grid tabs that form components group their properties under.
    /// </summary>
    public static class ToolboxConstants
    {
        public const string TabCommonProperties = "Common Properties";
        public const string TabView = "View";
        public const string TabBehavior = "Behavior";
        public const string TabBorder = "Border";
        public const string TabBackground = "Background";
    }
}
