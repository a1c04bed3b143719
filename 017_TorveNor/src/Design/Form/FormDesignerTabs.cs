namespace TorveNor.Design.Form
{
    /// <summary>
    /// Names of the property tabs of the form and page designer, as the components' property
    /// classifications give them.
    /// </summary>
    public static class FormDesignerTabs
    {
        public const string Behavior = "Behavior";
        public const string View = "View";
        public const string CssClasses = "Css Classes";
        public const string Reports = "Reports";
    }
}
