using System.Text.RegularExpressions;

namespace TorveNor
{
    public partial class HtmlConverter
    {
        #region Regular Expression Related Class Members

        /// <summary>
        /// Group name in the regular expression captured content that gets us the body content.
        /// </summary>
        static string _htmlBodyContentGroupName = "body";

        /// <summary>
        /// Regular expresion that gets the content nested within the HTML body tag.
        /// </summary>
        static Regex _findHtmlBodyRegex = new Regex(string.Format("<body[^>]*?>(?<{0}>.*?)</body>", _htmlBodyContentGroupName),
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// This regular expression should be used with Regex.Replace method to capture all the HTML tags in the input.
        /// The original RegEx had the "[^>] | \n | <script((.|\n)*?)</script> | AAA | ... | AAA" sub expression in place
        /// of the "(?:(?![\\s=][\"`'])[^>] | [\\s=]`[^`]*` | [\\s=]'[^']*'|[\\s=]\"[^\"]*\")*" sub expression but this resulted in exceptions
        /// related to stack overflow. There must have been so much back tracking going on with the original expression that it ran out of stack.
        /// Current sub expression helps it find the correct closing '>' for the opening '<' a lot quicker (and therefore a lot less back tracking).
        /// </summary>
        static Regex _findHtmlTagsRegex = new Regex(@"<(?:(!--) |(\?) |(?i:( TITLE  | SCRIPT | APPLET | OBJECT | STYLE )) | ([!/A-Za-z]))(?(4)(?:(?![\s=][""`'])[^>] |[\s=]`[^`]*`
             |[\s=]'[^']*'|[\s=]""[^""]*"")*|.*?)(?(1)(?<=--))(?(2)(?<=\?))(?(3)</(?i:\3)(?:\s[^>]*)?)>",
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
                
        /// <summary>
        /// Name of the group within the regular expression that gets the HTML tag name.
        /// </summary>
        static string _tagNameGroup = "tagName";

        /// <summary>
        /// Name of the group within the regular expression that indicates if the klisted HML tag is a closing or an opening of a pair.
        /// </summary>
        static string _slashGroup = "slash";
        
        /// <summary>
        /// Regular expression that can be used to get the name of the HTML tag (including that it if a slash is included in the HTML). Use
        /// the _slashGroup to find that it's a closing HTML tag or of _tagNameGroup is if the tag is opening one (or even a self-closing one otherwise).
        /// </summary>
        static Regex _findTagName = new Regex(string.Format(@"<\s*(?<{0}>/?)\s*(?<{1}>[\w]+)", _slashGroup, _tagNameGroup),
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
 
        /// <summary>
        /// Name of the RegEx group for the style attribute value.
        /// </summary>
        static string _styleValueGroup = "styleValue";

        /// <summary>
        /// Regular expressioin to capture the ontents of the HTML style attribute.
        /// </summary>
        static Regex _findStyleAttr = new Regex(string.Format(@"style\s*=\s*(""(?<{0}>[^""]*)"" | '(?<{0}>[^']*)' | (?<{0}>[^'"">\s]+))", _styleValueGroup),
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Name of the RegEx group that captures HTML tag attribute names.
        /// </summary>
        static string _attrNameGroup = "attrName";

        /// <summary>
        /// Name of the RegEx group that captures HTML attributes' values for the captured HTML attribute name.
        /// </summary>
        static string _attrValueGroup = "attrValue";

        /// <summary>
        /// Regular Expression that captures both the tag attribute names and values. Can be used to capture all the FONT HTML tag
        /// attributes.
        /// </summary>
        static Regex _findAttr = new Regex(string.Format(@"\s*(?<{0}>\w+)\s*=\s*(""(?<{1}>[^""]*)"" | '(?<{1}>[^']*)' | (?<{1}>[^'"">\s]+))\s*", _attrNameGroup, _attrValueGroup),
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
 
        /// <summary>
        /// To combat security restrictions and to keep the output HTML simpler we only allow
        /// the following font families to be used in STYLE attibutes. Add more font families
        /// as needed/desired.
        /// </summary>
        static string[] _acceptableFontFamilies = new string[] {
            "arial",
            "arial black",
            "comic sans ms", 
            "courier new", 
            "georgia",
            "lucida grande", 
            "lucida grande unicode", 
            "times new roman", 
            "trebuchet ms", 
            "verdana" 
        };

        #endregion

    }
}
