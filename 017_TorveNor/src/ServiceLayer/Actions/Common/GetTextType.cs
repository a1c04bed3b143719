/*
 * Five kinds of text input, with ShortText as the default value 0.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    public enum GetTextType
    {
        ShortText,
        LongText,
        HTMLText,
        Password,
        RequiredText
    }
}
