/*
 * Preview choices for a text merge; each member's Description attribute carries a readable label,
 * such as Rich Text.
 */
using System.ComponentModel;

namespace TorveNor.Design.Text
{
    public enum TextMergePreviewOptions
    {
        [Description("Rich Text")]
        RichText,

        [Description("Rich and Plain Text")]
        RichTextAndPlainText,

        [Description("Plain Text")]
        PlainText
    }
}
