namespace JaltaTec.UnitTests.Web.PageModels.PageControls
{
    public enum TitleBarStyle { Small, Large }
    public enum ActionCategory { Primary, Secondary }
    /// <summary>
    /// Shares its name with ButtonType enums in other namespaces but has different members.
    /// </summary>
    public enum ButtonType { Link, Button, Image, PrimaryActionButton, SecondaryActionButton }
}
