/*
 * Reduces arbitrary HTML to text, styled spans, single-level paragraphs and line breaks. Convert
 * strips the html and body wrapper tags, then rewrites every matched tag through ReplaceHtmlTag:
 * b, i and u become styled spans, span and font keep only listed style values, p and br are
 * normalized, and other named tags are dropped. GetOneLevelSpanReplacement then parses the span
 * and p tags into a ParseNode tree and writes it back out, so each text run sits in one span
 * carrying the merged styles of all its enclosing spans. _pTagLevel is instance state that the
 * first pass updates as tags are replaced in document order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace TorveNor
{
    public class HtmlConverter
    {
        /// <summary>
        /// Name of the capture group that holds the content inside body in _findHtmlBodyRegex.
        /// </summary>
        private static string _htmlBodyContentGroupName = "body";

        // make case insensitive - html tags may be in upper or lower case
        // make single line - body content may be across multiple lines
        // indicate the body content (dot means any character)  as a named group
        // Example: for a b c </body> the group, body, would contain: a b c
        private static Regex _findHtmlBodyRegex =
            new Regex(
                string.Format("<body[^>]*?>(?<{0}>.*?)</body>", _htmlBodyContentGroupName),
                RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);


        // find the html open and close tags.
        private static Regex _findHtmlTagsRegex
            = new Regex(
                @"<(?:(!--) |(\?) |(?i:( TITLE  | SCRIPT | APPLET | OBJECT | STYLE )) | ([!/A-Za-z]))" +
                  @"(?(4)(?:(?![\s=][""`'])[^>] |[\s=]`[^`]*`" +
                  @"             |[\s=]'[^']*'|[\s=]""[^""]*"")*|.*?)" +
                  @"(?(1)(?<=--))(?(2)(?<=\?))(?(3)</(?i:\3)(?:\s[^>]*)?)>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Group names shared by _findTagName and the code that reads its matches.
        /// </summary>
        private static string _tagNameGroup = "tagName";
        private static string _slashGroup = "slash";
        /// <summary>
        /// Captures an optional slash and the first word after "&lt;". For example, "&lt;/ b &gt;"
        /// gives slash "/" and tagName "b".
        /// </summary>
        private static Regex _findTagName = new Regex(
            string.Format(@"<\s*(?<{0}>/?)\s*(?<{1}>[\w]+)", _slashGroup, _tagNameGroup),
                            RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);


        /// <summary>
        /// Group name used by all three value alternatives in _findStyleAttr.
        /// </summary>
        private static string _styleValueGroup = "styleValue";
        /// <summary>
        /// Matches the first style= in a tag and takes its value from double quotes, single quotes
        /// or an unquoted run. For example, style='color:red' yields "color:red".
        /// </summary>
        private static Regex _findStyleAttr = new Regex(
            string.Format(@"style\s*=\s*(""(?<{0}>[^""]*)"" | '(?<{0}>[^']*)' | (?<{0}>[^'"">\s]+))", _styleValueGroup),
                RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);


        /// <summary>
        /// Group names for _findAttr matches.
        /// </summary>
        private static string _attrNameGroup = "attrName";
        private static string _attrValueGroup = "attrValue";
        /// <summary>
        /// Each match is one name=value pair. Calling NextMatch walks the tag's attributes in
        /// order.
        /// </summary>
        private static Regex _findAttr = new Regex(
            string.Format(@"\s*(?<{0}>\w+)\s*=\s*(""(?<{1}>[^""]*)"" | '(?<{1}>[^']*)' | (?<{1}>[^'"">\s]+))\s*", _attrNameGroup, _attrValueGroup),
                            RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Matched with OrdinalIgnoreCase against the whole value, so a list such as "arial,
        /// sans-serif" matches no entry and is dropped.
        /// </summary>
        private static string[] _acceptableFontFamilies =  new string[] { "arial", "arial black", "comic sans ms", "courier new", "georgia", 
                                                                "lucida grande", "lucida grande unicode", "times new roman", "trebuchet ms", "verdana" };

        /// <summary>
        /// Convert the input html for Action Message Body Text editing.
        /// The input html is converted to a value containing only text,
        /// inline tags, single-level paragraphs and line breaks.
        /// In addition any style attributes not supported within message
        /// body text are removed.
        /// 
        /// If there is ever the need this conversion can be handled in 
        /// JavaScript.  This method is called when the body text form is 
        /// submitted to ensure that the contents are valid and clean.
        /// </summary>
        /// <param name="inputHtml"></param>
        /// <returns></returns>
        public string Convert(string inputHtml)
        {
            // Stays empty for null or empty input, which then produces the empty wrapper.
            string bodyContent = string.Empty;
            
            if (!string.IsNullOrEmpty(inputHtml))
            {
                // Removes the html and body wrapper tags before the tag pass.
                bodyContent = GetHtmlBodyContent(inputHtml);

                if (!string.IsNullOrEmpty(bodyContent))
                {
                    // The tag regex matches comments, processing instructions, ordinary opening
                    // and closing tags with quoted attributes, and the whole of any TITLE, SCRIPT,
                    // APPLET, OBJECT or STYLE element up to its closing tag. Such elements
                    // therefore go with their content as one match. Text between tags is not
                    // changed.
                    bodyContent = _findHtmlTagsRegex.Replace(bodyContent, new MatchEvaluator(ReplaceHtmlTag));

                    // The flattening pass handles only span and p tags, so it must run after every
                    // other tag has been converted or removed.
                    bodyContent = this.GetOneLevelSpanReplacement(bodyContent);
                }
            }

            // Return a formated html value.
            // An empty content results in '<html><body></body></html>'
            return bodyContent.Contains("<body") ? $"<html>{bodyContent}</html>" : $"<html><body>{bodyContent}</body></html>";
        }


        /// <summary>
        /// Get body content from the html.  
        /// 
        /// The typical html consists of an html tag containing 
        /// a head and body tag and their contents:
        /// <html><head></head><body></body></html>
        /// 
        /// This method assumes there will never be more than one body
        /// The method will remove any body tags but will keep the body content.
        /// The html tags are removed if the tag was in the html.
        /// If there are no body tags or html tags then just return the html.
        /// 
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        private static string GetHtmlBodyContent(string html)
            {
                // Only the exact lowercase "<body>" is removed here. A body tag with attributes or
                // in upper case is matched later by the tag regex and removed as an unlisted tag.
                if (html.Contains("<body>"))
                    html = html.Replace("<body>", string.Empty).Replace("</body>", string.Empty);

                return html.Replace("<html>", string.Empty).Replace("</html>", string.Empty);
            }

        private string ReplaceHtmlTag(Match match)
        {
            // A lowercased copy is used to find the name. The span and font helpers receive the
            // original text, so style values keep their case.
            Match tagNameMatch = _findTagName.Match(match.Groups[0].Value.ToLower());
            if (tagNameMatch.Success)
            {
                string tagName = tagNameMatch.Groups[_tagNameGroup].Value;
                // The slash group holds "/" only for closing tags.
                bool closeTag = tagNameMatch.Groups[_slashGroup].Length == 1;

                switch (tagName)
                {
                    case "b" :
                        // A closing tag becomes "</span>", which GetTagTree pairs like any other
                        // span.
                        return (closeTag ? "</span>" : "<span style=\"font-weight:bold\">");

                    case "i":
                        return (closeTag ? "</span>" : "<span style=\"font-style:italic\">");

                    case "u":
                        return (closeTag ? "</span>" : "<span style=\"text-decoration:underline\">");
                        
                    // These tags are allowed but only one level.  If nested the outer tag is
                    // preserved and all else is kept as it was.
                    case "p":
                        // Trace for "<p>a<p>b</p></p>": the first opening raises the level to 1
                        // and returns "<p>". The second raises it to 2 and is kept as written. The
                        // first closing drops the level to 1 and is kept. The last drops it to 0
                        // and returns "</p>". A stray closing at level 0 goes to -1, is reset to 0
                        // and is kept as written.
                        if (!closeTag)
                        {
                            _pTagLevel += 1;
                            if (_pTagLevel == 1)
                                return "<p>";
                        }
                        else
                        {
                            _pTagLevel -= 1;
                            if (_pTagLevel == 0)
                                return "</p>";
                            if( _pTagLevel < 0 ) 
                                _pTagLevel = 0;
                        }
                        // Falls through to return match.Value, so the tag text stays unchanged.
                        break;

                    case "span":
                        // An opening span is rebuilt from its listed styles. A closing span stays
                        // "</span>".
                        return (!closeTag ? GetSpanReplacement(match.Groups[0].Value) : "</span>");

                    case "font":
                        // Font attributes are turned into span styles, so a closing font tag
                        // becomes "</span>".
                        return (!closeTag ? GetFontReplacement(match.Groups[0].Value) : "</span>");

                    case "br":
                        // A closing or other form such as "</br>" falls through and is returned as
                        // written.
                        if (!closeTag)
                            return "<br />";
                        break;

                    default:
                        // Every other named tag is removed. For a script or style element this
                        // removes its whole content too.
                        return string.Empty;
                }
            }
            // A match with no word after "<" and the optional slash, such as "<!-- -->" or
            // "<!DOCTYPE html>", is returned unchanged.
            return match.Value;
        }


        // used to measure the <p> tag depth...
        private int _pTagLevel = 0;


        /// <summary>
        /// Example: style="font-weight:bold; color:red; margin:0" becomes &lt;span
        /// style="font-weight:bold;color:red"&gt;. margin is not a listed key and is dropped.
        /// </summary>
        private static string GetSpanReplacement(string spanTag)
        {
            // Find style... Capture span style specific style attributes and insert
            // them on the replacement span.
            Match styleMatch = _findStyleAttr.Match(spanTag);
            if (styleMatch.Success && styleMatch.Groups[_styleValueGroup] != null)
            {
                StringBuilder sb = new StringBuilder();
                string styleValue = styleMatch.Groups[_styleValueGroup].Value;

                // create array of style attributes
                string[] styles = styleValue.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var style in styles)
                {
                    string strippedStyle = style.Trim();
                    // Exactly two parts are required, so a declaration whose value contains a
                    // colon splits into three and is dropped.
                    string[] keyAndValue = strippedStyle.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                    // need key and value
                    if (keyAndValue.Length == 2)
                    {
                        keyAndValue[0] = keyAndValue[0].Trim();
                        keyAndValue[1] = keyAndValue[1].Trim();

                        // Keys are compared case-sensitively after trimming, so "Color" or
                        // "FONT-SIZE" is dropped.
                        switch (keyAndValue[0])
                        {
                            // The first family that matches is added, and the inner break stops
                            // the search.
                            case "font-family":
                                // only allow certain fonts.
                                foreach (var font in _acceptableFontFamilies)
                                {
                                    if (font.Equals(keyAndValue[1], StringComparison.OrdinalIgnoreCase))
                                    {
                                        AddToStyleStringBuilder(sb, keyAndValue[0], keyAndValue[1]);
                                        break;
                                    }
                                }
                                break;
                            case "font-size":
                                double fontSize;
                                // "12" or "10.5" parses and is kept. "12px" or "small" fails
                                // TryParse and is dropped.
                                if (double.TryParse(keyAndValue[1], out fontSize))
                                    AddToStyleStringBuilder(sb, keyAndValue[0], keyAndValue[1]);
                                break;

                            case "font-weight":
                                // Only the exact value "bold" is kept, so "700" or "Bold" is
                                // dropped.
                                if (keyAndValue[1] == "bold")
                                    AddToStyleStringBuilder(sb, keyAndValue[0], keyAndValue[1]);
                                break;

                            case "font-style":
                                if (keyAndValue[1] == "italic")
                                    AddToStyleStringBuilder(sb, keyAndValue[0], keyAndValue[1]);
                                break;

                            case "text-decoration":
                                if (keyAndValue[1] == "underline")
                                    AddToStyleStringBuilder(sb, keyAndValue[0], keyAndValue[1]);
                                break;

                            case "color":
                                // Color is the one key kept with any value, unchanged.
                                AddToStyleStringBuilder(sb, keyAndValue[0], keyAndValue[1]);
                                break;
                        }
                    }
                }

                // If no declaration survives, a bare "<span>" is returned so the later "</span>"
                // still has a partner.
                if (sb.Length > 0)
                    return $"<span style=\"{sb.ToString()}\">";
            }

            return "<span>";

        }

        private static void AddToStyleStringBuilder(StringBuilder sb, string key, string val)
        {
            // A semicolon goes only between entries. Adding color then font-size gives
            // "color:red;font-size:3".
            if (sb.Length > 0)
                sb.Append(";");
            sb.Append(key);
            sb.Append(':');
            sb.Append(val);
        }

        private static string GetFontReplacement(string fontTag)
        {

            // Every name=value pair in the tag is visited, not only the first.
            Match fontPieceMatch = _findAttr.Match(fontTag);
            StringBuilder sb = new StringBuilder();

            while (fontPieceMatch.Success)
            {
                string key = fontPieceMatch.Groups[_attrNameGroup].Value.Trim();
                string value = fontPieceMatch.Groups[_attrValueGroup].Value.Trim();

                // Only color, face and size are used. Any other attribute, such as class, is
                // ignored.
                switch (key)
                {
                    case "color":
                        AddToStyleStringBuilder(sb, "color", value);
                        break;

                    case "face":
                        foreach (string font in _acceptableFontFamilies)
                        {
                            // only allow certain fonts.
                            if (font.Equals(value, StringComparison.OrdinalIgnoreCase))
                            {
                                AddToStyleStringBuilder(sb, "font-family", value);
                                break;
                            }
                        }
                        break;

                    case "size":
                        {
                            double fontSize;
                            // size passes through without units. For example, <font color="red"
                            // size="3"> becomes <span style="color:red;font-size:3">.
                            if (double.TryParse(value, out fontSize))
                                AddToStyleStringBuilder(sb, "font-size", value);
                        }
                        break;
                }
                fontPieceMatch = fontPieceMatch.NextMatch();
            }
            if (sb.Length > 0)
                return $"<span style=\"{sb.ToString()}\">";
            else
                return "<span>";
        }



        // ****************************************************************************
        /// <summary>
        /// Certain tags: <p> and <span> may be nested.  This may occur when
        /// certain tag types or attributes are not supported.  The Mail Server does not
        /// support nested <p>s or nested <span>s with different style attributes.
        /// To resolve Flatten any nested <p> or <span> tags to just one level.  Preserve
        /// text between nested tags.
        /// </summary>
        /// <param name="html">The html to flatten</param>
        /// <returns>The output string</returns>
        private string GetOneLevelSpanReplacement(string html)
        {
            // Input with no span or p tags gives an empty tree and is returned unchanged.
            List<ParseNode> nodes =  GetTagTree(html);
            if ( nodes == null || nodes.Count == 0 ) 
                return html;  

            // Tags are never copied from the tree. BuildHtml rewrites p tags, and BuildText wraps
            // text in spans.
            StringBuilder sb = new StringBuilder();
            foreach(ParseNode node in nodes)
                BuildHtml(node,sb);

            return sb.ToString();
        }

        private List<ParseNode> GetTagTree(string html)
        {
            List<ParseNode> list = new List<ParseNode>();
            // The innermost open span or p. Null means new nodes go into the top-level list.
            ContainerTagNode curNode = null;

            // End offset of the last span or p tag handled. It is null before the first one.
            int? prevEndPos = null;
            // The converted HTML is scanned again with the same regex. Only span and p cut the
            // text, so other tags such as br stay inside text nodes.
            for ( Match m = _findHtmlTagsRegex.Match(html) ; m.Success ; m = m.NextMatch() ) 
            {
                // Lowercased before parsing, so style values stored on span nodes are lowercase.
                string matchContent = m.Groups[0].Value.ToLower();

                Match tagNameMatch = _findTagName.Match(matchContent);
                if (tagNameMatch.Success)
                {
                    // Since we are about to process a new tag, we know that the last one has ended
                    // so we can create a text node with the content that is present between the 
                    // last one's end and this one's start.
                    string tagName = tagNameMatch.Groups[_tagNameGroup].Value;
                    bool closeTag = tagNameMatch.Groups[_slashGroup].Length == 1;

                    if (tagName == "span" || tagName == "p")
                    {
                        // Text before the first span or p starts at offset 0. Between two tags, a
                        // node is created only when the gap is not empty.
                        if ((!prevEndPos.HasValue && m.Index > 0) || (prevEndPos.HasValue && prevEndPos.Value < m.Index))
                        {
                            TextNode textNode = new TextNode();
                            textNode.StartPos = prevEndPos.HasValue ? prevEndPos.Value : 0;
                            textNode.Text = html.Substring(textNode.StartPos, m.Index - textNode.StartPos);
                            if (curNode == null)
                                list.Add(textNode);
                            else
                            {
                                curNode.ChildNodes.Add(textNode);
                                textNode.Parent = curNode;
                            }
                        }

                        // A closing tag ends the current container whether it is a span or a p. A
                        // closing tag at top level does nothing.
                        if (closeTag)
                        {
                            if (curNode != null)
                            {
                                curNode.CloseTagPos = m.Index;
                                curNode.CloseTagLen = m.Length;
                                curNode = curNode.Parent;
                            }
                        }
                        else
                        {
                            ContainerTagNode tagNode = null;
                            if (tagName == "span")
                            {
                                SpanTagNode spanNode = new SpanTagNode();
                                // No filtering is done here, because the first pass has already
                                // limited the styles.
                                Dictionary<string, string> attrs = GetStyleAttributes(matchContent);
                                if (attrs != null)
                                {
                                    foreach (KeyValuePair<string, string> pair in attrs)
                                        spanNode.Attributes[pair.Key] = pair.Value;
                                }
                                tagNode = spanNode;
                            }
                            else if (tagName == "p")
                                tagNode = new PTagNode();

                            if (tagNode != null)
                            {
                                tagNode.OpenTagPos = m.Index;
                                tagNode.OpenTagLen = m.Length;
                                if (curNode == null)
                                    list.Add(tagNode);
                                else
                                {
                                    curNode.ChildNodes.Add(tagNode);
                                    tagNode.Parent = curNode;
                                }
                                // The new container becomes current, so the text and tags that
                                // follow nest under it until a closing tag.
                                curNode = tagNode;
                            }
                        }

                        // Mark our end
                        prevEndPos = m.Index + m.Length;
                    }
                }
            }

            // Check if there is more markup after the last span. If so, we'll create a final
            // text node with the content.
            if (prevEndPos.HasValue && prevEndPos.Value < html.Length)
            {
                // Trailing text joins the current container, so an unclosed span still styles it.
                TextNode textNode = new TextNode();
                textNode.StartPos = prevEndPos.Value;
                textNode.Text = html.Substring(textNode.StartPos, html.Length - textNode.StartPos);
                if (curNode == null)
                    list.Add(textNode);
                else
                {
                    curNode.ChildNodes.Add(textNode);
                    textNode.Parent = curNode;
                }
            }

            return list;
        }

        /// <summary>
        /// Returns null when the tag has no style attribute. If a key repeats, the later value
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<string, string> GetStyleAttributes(string tagContent)
        {
            Dictionary<string, string> styleAttrValues = null;
            
            // Find style... Capture span style specific style attributes and insert
            // them on the replacement span.
            Match styleMatch = _findStyleAttr.Match(tagContent);
            if (styleMatch.Success && styleMatch.Groups[_styleValueGroup] != null)
            {
                styleAttrValues = new Dictionary<string, string>();
                string styleValue = styleMatch.Groups[_styleValueGroup].Value;

                // create array of style attributes
                string[] styles = styleValue.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string style in styles)
                {
                    string strippedStyle = style.Trim();
                    string[] keyAndValue = strippedStyle.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    
                    // need key and value
                    if (keyAndValue.Length == 2)
                    {
                        keyAndValue[0] = keyAndValue[0].Trim();
                        keyAndValue[1] = keyAndValue[1].Trim();

                        styleAttrValues[keyAndValue[0]] = keyAndValue[1];
                    }
                }
            }
            return styleAttrValues;
        }

        /// <summary>
        /// A span node writes no tag of its own. Its styles reach the output only through BuildText
        /// on its descendant text nodes.
        /// </summary>
        private void BuildHtml(ParseNode node, StringBuilder sb)
        {
            if (node is TextNode)
                BuildText(node as TextNode, sb);
            else
            {
                if (node is PTagNode)
                    sb.Append("<p>");

                if (node is ContainerTagNode)
                {
                    ContainerTagNode containerNode = node as ContainerTagNode;
                    foreach (ParseNode child in containerNode.ChildNodes)
                        BuildHtml(child,sb);
                }

                if (node is PTagNode)
                    sb.Append("</p>");
            }
        }

        private void BuildText(TextNode textNode, StringBuilder sb)
        {
            // Text with no parent node is copied exactly as it is.
            if (textNode.Parent == null)
            {
                sb.Append(textNode.Text);
            }
            else
            {
                Dictionary<string, string> styleAttrValues = new Dictionary<string, string>();
                bool bVal = false;
                // Span ancestors are visited nearest first, and the first value seen for a key is
                // kept, so inner styles win. Outer color:red;font-weight:bold with inner
                // color:blue gives the text color:blue and font-weight:bold.
                for (SpanTagNode node = GetNextParentSpanTagNode(textNode); node != null; node = GetNextParentSpanTagNode(node))
                {
                    bVal = true;
                    Dictionary<string, string> attrs = node.Attributes;
                    foreach (KeyValuePair<string, string> pair in attrs)
                        if (!styleAttrValues.ContainsKey(pair.Key))
                            styleAttrValues.Add(pair.Key, pair.Value);
                }

                // Text under a span that has no styles gets a bare span. Text whose ancestors are
                // only p nodes gets no span.
                if (styleAttrValues.Count == 0)
                {
                    if (bVal)
                        sb.Append("<span>");
                    sb.Append(textNode.Text);
                    if (bVal)
                        sb.Append("</span>");
                }
                else
                {
                    // All merged styles go into one span around this text run.
                    string attr = BuildStyleAttribute(styleAttrValues);
                    sb.Append("<span ");
                    sb.Append(attr);
                    sb.Append(">");
                    sb.Append(textNode.Text);
                    sb.Append("</span>");
                }
            }
        }

        private SpanTagNode GetNextParentSpanTagNode(ParseNode node)
        {
            // Climbs from the node and returns the nearest SpanTagNode above it, passing over p
            // nodes. Given a span, it returns the next span enclosing that one.
            for (ParseNode parent = node; parent.Parent != null; parent = parent.Parent)
            {
                if (parent.Parent is SpanTagNode)
                    return (SpanTagNode)parent.Parent;
            }
            return null;
        }

        private string BuildStyleAttribute(Dictionary<string, string> styleAttrValues)
        {
            // Produces for example style="color:blue;font-weight:bold", with keys and values
            // inserted as they are.
            StringBuilder sb = new StringBuilder("style=\"");
            int i = 0;
            foreach (KeyValuePair<string, string> pair in styleAttrValues)
            {
                if (i > 0)
                    sb.Append(";");

                sb.Append(pair.Key);
                sb.Append(":");
                sb.Append(pair.Value);
                i++;
            }
            sb.Append("\"");
            return sb.ToString();
        }

        /// <summary>
        /// Base type of the tree. A null Parent means the node is in the top-level list.
        /// </summary>
        public class ParseNode
        {
            public ContainerTagNode Parent
            {
                get { return this._parent; }
                set { this._parent = value; }
            }
            protected ContainerTagNode _parent = null;
        }

        /// <summary>
        /// The positions stay -1 until GetTagTree sets them. The closing ones stay -1 if the tag is
        /// never closed.
        /// </summary>
        public class ContainerTagNode : ParseNode
        {
            public List<ParseNode> ChildNodes
            {
                get { return this._childNodes; }
            }

            public int OpenTagPos
            {
                get { return this._openTagPos; }
                set { this._openTagPos = value; }
            }

            public int OpenTagLen
            {
                get { return this._openTagLen; }
                set { this._openTagLen = value; }
            }

            public int CloseTagPos
            {
                get { return this._closeTagPos; }
                set { this._closeTagPos = value; }
            }

            public int CloseTagLen
            {
                get { return this._closeTagLen; }
                set { this._closeTagLen = value; }
            }

            protected List<ParseNode> _childNodes = new List<ParseNode>();
            protected int _openTagPos = -1;
            protected int _openTagLen = -1;
            protected int _closeTagPos = -1;
            protected int _closeTagLen = -1;
        }

        /// <summary>
        /// Marker type that BuildHtml checks to write the p tag around its children.
        /// </summary>
        public class PTagNode : ContainerTagNode
        {

        }

        /// <summary>
        /// Holds the span's parsed style pairs. The dictionary is created with the node.
        /// </summary>
        public class SpanTagNode : ContainerTagNode
        {
            public Dictionary<string, string> Attributes
            {
                get { return this._attributes; }
            }
            private Dictionary<string, string> _attributes = new Dictionary<string, string>();
        }

        /// <summary>
        /// StartPos is the offset in the HTML passed to GetTagTree.
        /// </summary>
        public class TextNode : ParseNode
        {
            public int StartPos
            {
                get { return this._startPos; }
                set { this._startPos = value; }
            }

            public string Text
            {
                get { return this._text; }
                // A null value is stored as an empty string, so Text is never null.
                set { this._text = ( value != null ? value : string.Empty ); }
            }

            private int _startPos = -1;
            private string _text = string.Empty;
        }
    }
}
