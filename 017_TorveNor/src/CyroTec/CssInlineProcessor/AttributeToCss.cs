namespace CyroTec.CssInlineProcessor
{
    /// <summary>
    /// Used with CssElementStyleResolver class
    /// </summary>
    public class AttributeToCss
    {
        /// <summary>
        /// The name "style" carries the whole style string. Other names come from prefixed styles
        /// or from HTML equivalents.
        /// </summary>
        public string AttributeName { get; set; }
        public string CssValue { get; set; }
    }
}
