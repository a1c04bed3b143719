namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Category names the containers' property classifications use.
    /// </summary>
    public static class ClassificationAttributes
    {
        public const string Settings = "Settings";
        public const string Size = "Size";
    }
}
