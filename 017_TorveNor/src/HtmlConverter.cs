using System.Text;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;

/*
 * Native Email uses Telerik's Rad Editor to convert formatted text to HTML. Converting that HTML to PDF
 * using Telerik's HtmlToPdfConverter is something that Telerik recommends not doing, and the converter has several
 * bugs that make that very hard.
 * So we decided to build our own HTML-to-PDF Converter that converts a limited set of HTML elements/attributes
 * that Rad Editor produces.
 *
 * The entry point to this class is the Convert function.
 * Convert() - this method is called to convert a text that has been formatted using Rad Editor into using a limited set
 * of HTML Tags and style attributes. If the input text is not in the correct HTML format to begin with we wrap the input
 * text in a simple HTML tag.
 * 
 * The conversion to a simplified HTML is done in 2 steps.
 * 1) Some supported tags are converted to others and nested P tags are reduced to a single one. (e.g. <b><i>Test</i></b> will be
 * converted to <span style="font-weight:bold"><span style="font-style:italic">Test</span></span>
 * 2) Consecutive SPAN tag levels are combined into a single span.
 * (e.g.: <span style="font-weight:bold"><span style="font-style:italic">Test</span></span> will be converted to
 * <span style="font-style:italic;font-weight:bold">Test</span>
 * 
 * Example of a compound style attribute merge.
 * Before: <p><span style="font-weight:bold">    - Level 1<span style="font-style:italic">- New Enrollees</span></span></p>
 * After : <p><span style="font-weight:bold">    - Level 1</span><span style="font-style:italic;font-weight:bold">- New Enrollees</span></p>
 * 
 */
namespace TorveNor
{
    /// <summary>
    /// Converts text with HTML tags (used by Native Email) to a simplified HTML containing a limited set
    /// of tags/attributes that is then used to produce a PDF version of the input using HTML.
    /// </summary>
    public partial class HtmlConverter
	{
        /// <summary>
        /// Depth of open P tags seen by ReplaceHtmlTag, kept on the instance rather than per
        /// Convert call. Only the step from 0 to 1 emits "&lt;p&gt;", and the value is clamped so
        /// it never stays below zero.
        /// </summary>
        private int _pTagLevel;

        /// <summary>
        /// Main entry point to this class. Converts inpitHtml into a much smaller set of HTML tags.
        /// </summary>
        /// <param name="inputHtml">HTML input with tags/attributes produced by Telerik Rad Editor.</param>
        /// <returns>A simplified HTML (containing a limited set of tags/attributes)</returns>
		public string Convert(string inputHtml)
		{
			// Null or empty input skips both passes and yields "<html><body></body></html>".
			string result = string.Empty;

			if (!string.IsNullOrEmpty(inputHtml))
			{
				result = GetHtmlBodyContent(inputHtml);

				// Stripping the html and body tags can leave nothing, for example with input
				// "<html></html>"; both passes are then skipped.
				if (!string.IsNullOrEmpty( result))
				{
					// Replaces all the unsupported HTML tags with ones that are supported or removes them if there isn't a replacement.
					result = _findHtmlTagsRegex.Replace(result, new MatchEvaluator(ReplaceHtmlTag));

					// Merges span tag levels.
					result = GetOneLevelSpanReplacement(result);
                }


            }

            // Package the output as a HTML file with a Body tag in it.
            return result.Contains("<body") == false ? "<html><body>" + result + "</body></html>" : "<html>" + result + "</html>";
		}

        /// <summary>
        /// Returns a string containing only the content within the HTML Body tag.
        /// If the input does not contain the Body tags then the input is returned unchanged.
        /// </summary>
        /// <param name="html">HTML input</param>
        /// <returns>The content of body if found. Otherwise html is returned unchanged.</returns>
		private static string GetHtmlBodyContent(string html)
		{
            // Only the exact lowercase "<body>" without attributes is removed. A body tag with
            // attributes or other casing stays in the text, and Convert then wraps the result in
            // "<html>" alone because it finds "<body".
            if (html.Contains("<body>"))
            {
                // The closing tag is removed only together with a bare opening tag, so a "<body
                // class=...>" keeps its pair.
                html = html.Replace("<body>", string.Empty).Replace("</body>", string.Empty);
            }
            // The html tags are removed in every case, but only in their exact lowercase form.
            return html.Replace("<html>", string.Empty).Replace("</html>", string.Empty);
        }

        /// <summary>
        /// Callback method for RegEx.Replace() method that goes through all the HTML tags in the input and replaces the tag with
        /// a suitable replacement. 
        /// </summary>
        /// <param name="match">Found HTML tag to be processed by the caller (Replace)</param>
        /// <returns>A replacement for the input match</returns>
        string ReplaceHtmlTag(Match match)
        {
            // The tag is lowercased before its name is read, so "<B>" and "<b>" take the same
            // branch. The span and font handlers below still receive the original casing.
            Match m = _findTagName.Match(match.Groups[0].Value.ToLower());
            
            // Depending on the tag name extracted here call appropriate method to handle the replacement.
            if (m.Success)
            {
                string tagName = m.Groups[_tagNameGroup].Value;
                // The slash group only sees a slash before the name, so "<br/>" counts as an
                // opening tag.
                bool isCloseTag = m.Groups[_slashGroup].Length == 1; // True if the closing slash was detected the input

                switch (tagName)
                {
                    // Every replacement for b, i, u, span and font opens a span, so each of their
                    // closing tags maps to "</span>".
                    case "b":
                        return isCloseTag ? "</span>" : "<span style=\"font-weight:bold\">";
                    case "i":
                        return isCloseTag ? "</span>" : "<span style=\"font-style:italic\">";
                    case "u":
                        return isCloseTag ? "</span>" : "<span style=\"text-decoration:underline\">";

                        // For most paragraph replacement we keep the P tag but only keep them if they are not nested. (e.g. <p><p>test</p></p> is converted to
                        // <p>test</p>)
                    case "p":
                        // Only the outermost opening P is rewritten, to a bare "<p>" with its
                        // attributes dropped. At any deeper level the break below falls through to
                        // the final return, which gives back the tag text as written.
                        if (isCloseTag == false)
                        {
                            _pTagLevel++;
                            if (_pTagLevel == 1) 
                            {
                                return "<p>";
                            }
                        }
                        else
                        {
                            // A closing P that leaves the depth above zero also falls through and
                            // is returned as written; only the step from 1 to 0 emits "</p>".
                            _pTagLevel--;
                            if (_pTagLevel == 0) 
                            {
                                return  "</p>";
                            }
                            // A "</p>" with no open P takes the depth to -1. Resetting it to 0
                            // lets a later "<p>" count as outermost again, and the unmatched tag
                            // itself is returned as written.
                            if (_pTagLevel < 0)
                            {
                                _pTagLevel = 0;
                            }
                        }
                        break;
                    case "span":
                        return isCloseTag ? "</span>" : GetSpanReplacement(match.Groups[0].Value);
                    case "font":
                        return isCloseTag ? "</span>" : GetFontReplacement(match.Groups[0].Value);
                    case "br":
                        if (isCloseTag == false) // If it's not closed tag, make sure it's closed otherwise the iTextHtmlSSharp will not convert it properly
                        {
                            return "<br />";
                        }
                        // A closing "</br>" is returned as written.
                        break;

                    // Any other tag has no replacement and is removed.
                    default:
                        return string.Empty;
                }
            }

            // Nested P tags, a closing br and markup without a tag name (such as comments) are returned as written.
            return match.Value;
        }       
        
        /// <summary>
        /// Replaces the input span tag with an equivalent one that only has the specific set of supported inline style attributes.
        /// </summary>
        /// <param name="spanTag">The input span tag that is to be converted to the simpler tag.</param>
        /// <returns>A simpler span tag that is meant to replace the input one.</returns>
        private static string GetSpanReplacement(string spanTag)
        {
            // This runs on the tag as written, not lowercased, so style names and values must
            // already be lowercase to match: "Font-Weight:Bold" is dropped.
            Match m = _findStyleAttr.Match(spanTag);

            if (m.Success && m.Groups[_styleValueGroup] != null)
            {
                StringBuilder sb = new StringBuilder();
                string[] styleAttrs = m.Groups[_styleValueGroup].Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string styleAttr in styleAttrs)
                {
                    // A declaration must split into exactly two parts. A value with a further
                    // colon, such as a url, or an empty value gives another count and is skipped.
                    string[] attr = styleAttr.Trim().Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries);
                    if (attr.Length == 2)
                    {
                        attr[0] = attr[0].Trim();
                        attr[1] = attr[1].Trim();

                        switch (attr[0])
                        {
                            case "font-family":
                                for (int ix = 0; ix < _acceptableFontFamilies.Length; ix++) 
                                {
                                    // Case-insensitive match against the allowed list.
                                    // "arial" and "Arial" pass, but "'arial'" and "arial,
                                    // sans-serif" do not.
                                    if (_acceptableFontFamilies[ix].Equals(attr[1], StringComparison.OrdinalIgnoreCase))
                                    {
                                        AddToStyleStringBuilder(sb, attr[0], attr[1]);
                                        break;
                                    }
                                }
                                break;
                            case "font-size":
                                double tmp;
                                // Parsed with the current culture. "12" passes, while "12pt" and
                                // "12px" fail and the size is dropped.
                                if (double.TryParse(attr[1], out tmp))
                                {
                                    AddToStyleStringBuilder(sb, attr[0], attr[1]);
                                }
                                break;
                            case "font-weight":
                                // Only the keyword form is kept; "700" or "bolder" is dropped. The
                                // same exact match applies to italic and underline below.
                                if (attr[1] == "bold")
                                {
                                    AddToStyleStringBuilder(sb, attr[0], attr[1]);
                                }
                                break;
                            case "font-style":
                                if (attr[1] == "italic")
                                {
                                    AddToStyleStringBuilder(sb, attr[0], attr[1]);
                                }
                                break;
                            case "text-decoration":
                                if (attr[1] == "underline")
                                {
                                    AddToStyleStringBuilder(sb, attr[0], attr[1]);
                                }
                                break;
                            case "color":
                                // Colour values are copied as written, with no check of their
                                // form.
                                AddToStyleStringBuilder(sb, attr[0], attr[1]);
                                break;
                        }
                    }
                }

                // The declarations kept appear in the order they had in the tag.
                if (sb.Length > 0)
                {
                    return string.Format("<span style=\"{0}\">", sb.ToString());
                }
            }

            // With no allowed declaration a bare "<span>" is still returned, so the "</span>"
            // produced for the closing tag keeps a partner.
            return "<span>";
        }

        /// <summary>
        /// Helper method to add new style attribute to the style string that we are building. This is where we check for the correct number of 
        /// separator characters (;) and produce correct format. After this call the StringBuilder could change the input string such as from:
        /// "font-style:italic" to "font-style:italic;color:red".
        /// </summary>
        /// <param name="sb">StringBuilder instance that contains result of the appending.</param>
        /// <param name="key">The style attribute key name.</param>
        /// <param name="val">The style attribute value name</param>
        private static void AddToStyleStringBuilder(StringBuilder sb, string key, string val)
        {
            // The separator goes only between entries. Adding "color:red" and then "font-size:12"
            // leaves "color:red;font-size:12", with no trailing ";".
            if (sb.Length > 0)
            {
                sb.Append(";");
            }

            sb.Append(key);
            sb.Append(':');
            sb.Append(val);
        }

        /// <summary>
        /// Replaces the input font tag with an equivalent one that only has the specific set of supported inline style attributes.
        /// </summary>
        /// <param name="fontTag">The input font tag that is to be converted to the simpler tag.</param>
        /// <returns>A simpler span tag that is meant to replace the input font tag.</returns>
        private static string GetFontReplacement(string fontTag)
        {
            // Every name=value pair in the tag is visited in order. Names are compared as written,
            // so "COLOR" is ignored. <font color="red" size="3"> becomes <span
            // style="color:red;font-size:3">.
            Match m = _findAttr.Match(fontTag);
            StringBuilder sb = new StringBuilder();

            while (m.Success)
            {
                // A font tag can have several attributes such as <font color="blue" size="12">
                string attrName = m.Groups[_attrNameGroup].Value.Trim();
                string attrValue = m.Groups[_attrValueGroup].Value.Trim();

                switch (attrName)
                {
                    case "color":
                        AddToStyleStringBuilder(sb, "color", attrValue);
                        break;

                    case "face":
                        for (int ix = 0; ix < _acceptableFontFamilies.Length; ix++)
                        {
                            if (_acceptableFontFamilies[ix].Equals(attrValue, StringComparison.OrdinalIgnoreCase))
                            {
                                AddToStyleStringBuilder(sb, "font-family", attrValue);
                                break;
                            }
                        }
                        break;

                    case "size":
                        double tmp;
                        // Any number is copied as given, without a unit. "+1" also parses and is
                        // kept as "+1".
                        if (double.TryParse(attrValue, out tmp))
                        {
                            AddToStyleStringBuilder(sb, "font-size", attrValue);
                        }
                        break;
                }

                m = m.NextMatch();
            }

            if (sb.Length > 0)
            {
                return string.Format("<span style=\"{0}\">", sb.ToString());
            }
            else
            {
                // A span is returned even when empty, so the "</span>" that replaces "</font>" has
                // a partner.
                return "<span>";
            }
        }

        /// <summary>
        /// This is the 2nd phase (and final) in HTML conversion. The input string is an HTML that contants a subset of HTMl tags and attributes.
        /// Inside this string are tags that need merging into single nested elements. For example:
        /// "<p><span style=\"margin-left: 36pt; text-indent: -18pt\"><span style=\"letter-spacing: -.2pt\">Start </span></span></p>"
        /// gets converted to:
        /// "<p><span style="letter-spacing:-.2pt;margin-left:36pt;text-indent:-18pt">Start </span></p>"
        /// 
        /// The conversion is carried out by first building an HTML node tree and then outputting the tree.
        /// </summary>
        /// <param name="html">Input HTML for consolidating some nested tags.</param>
        /// <returns>A consolidated HTML where the nested tags were combined into a single tag</returns>
        private string GetOneLevelSpanReplacement(string html)
        {
            // 1st step is to build the tree from the input string/HTML
            List<ParseNode> tagRoots = GetTagTree(html);

            // Input with no span or p tag yields an empty tree. Returning the input here keeps it;
            // the loop below would otherwise produce an empty string.
            if (tagRoots == null || tagRoots.Count == 0) 
            {
                return html;
            }
            
            // The 2nd step is to traverse the tree and generating HTML from the tree nodes.
            StringBuilder sb = new StringBuilder();
            // Only span and p nodes are rebuilt. Every other tag, such as "<br />", travels
            // unchanged inside the text of a TextNode.
            foreach (ParseNode node in tagRoots)
            {
                BuildHtml(node, sb);
            }

            return sb.ToString();
        }

        /// <summary>
        /// This builds a tree node sequence for the input string/HTML. The nodes are then used to generate an equivalent HTML where all applicable
        /// SPAN tags are combined into one.
        /// </summary>
        /// <param name="html">A simplified HTML that contains a limited set of HTML elements/attributes.</param>
        /// <returns>The parsed tree of nodes</returns>
        private List<ParseNode> GetTagTree(string html)
        {
            List<ParseNode> treeRoots = new List<ParseNode>();
            ContainerTagNode currTagNode = null;
            // Null until the first span or p tag has been handled, so text before that tag starts
            // at offset 0.
            int? startPos = null;

            // Find all the HTML tags
            for (Match m = _findHtmlTagsRegex.Match(html); m.Success; m = m.NextMatch())
            {
                // Lowercasing here also lowercases style values, so "#FF0000" is stored as
                // "#ff0000".
                string lowerCaseTag = m.Groups[0].Value.ToLower();
                Match tagNameMatch = _findTagName.Match(lowerCaseTag);

                // Proceed further only if the there is a tag(might be closing or opening) in the input.
                if (tagNameMatch.Success)
                {
                    string tagName = tagNameMatch.Groups[_tagNameGroup].Value;
                    bool isCloseTag = tagNameMatch.Groups[_slashGroup].Length == 1;     // True if the closing slash was detected the input

                    /* Right now we are only concerned with SPAN and P tags (as these can contain text within the tags) so we are ignoring
                     * all other tags. Note that if any text occurs between the ignored tags we need to add it as a TextNode.
                     * Search only for tags that we are interested in.
                     */
                    if (tagName == "span" || tagName == "p")
                    {
                        #region Create TextNode for Text between Tags

                        // Create a new TextNode if there is text between the previously processed tag and the current one
                        if ((startPos.HasValue == false && m.Index > 0) || (startPos.HasValue && startPos.Value < m.Index))
                        {
                            // Covers everything from the end of the previous span or p tag to the
                            // start of this one, including any other tags in between. A node is
                            // never created for empty text.
                            TextNode textNode = new TextNode();
                            textNode.StartPos = startPos.HasValue ? startPos.Value : 0;
                            textNode.Text = html.Substring(textNode.StartPos, m.Index - textNode.StartPos);

                            // If the current tag node is null this means that it's a top-level Text node. Otherwise the newTextNode is a child of current tag node.
                            if (currTagNode == null)
                            {
                                treeRoots.Add(textNode);
                            }
                            else
                            {
                                currTagNode.ChildNodes.Add(textNode);
                                textNode.Parent = currTagNode;
                            }
                        }

                        #endregion

                        #region Deal with Closed and Open Tags (SPAN and P tags)

                        // Closing tags are not checked against the name of the open node, so any
                        // "</span>" or "</p>" closes the innermost one. For "<p><span>a</p>b" the
                        // "</p>" closes the span and "b" lands in the p, giving
                        // "<p><span>a</span>b</p>". A closing tag with no open node is dropped.
                        if (isCloseTag) 
                        {
                            if (currTagNode != null)
                            {
                                currTagNode.CloseTagPos = m.Index;
                                currTagNode.CloseTagLen = m.Length;

                                // Move up in the node hierarchy
                                currTagNode = currTagNode.Parent;
                            }
                        }

                        // If the tag is not a closing one it must be opening one
                        else
                        {
                            ContainerTagNode newTag = null;

                            switch (tagName)
                            {
                                case "span" :
                                    SpanTagNode newSpanTagNode = new SpanTagNode();

                                    // Fetch all the supported style attribute names and their values and store them in the node.
                                    Dictionary<string, string> styleAttrs = GetStyleAttributes(lowerCaseTag);
                                    // Null when the tag has no style attribute; the span then
                                    // carries no attributes.
                                    if (styleAttrs != null)
                                    {
                                        foreach (KeyValuePair<string, string> kv in styleAttrs)
                                        {
                                            newSpanTagNode.Attributes[kv.Key] = kv.Value;
                                        }
                                    }
                                    newTag = newSpanTagNode;
                                    break;

                                case "p":
                                    newTag = new PTagNode();
                                    break;
                            }

                            if (newTag != null)
                            {
                                // Current processed tag is a child of current container tag otherwise it becomes a top-level tag
                                newTag.OpenTagPos = m.Index;
                                newTag.OpenTagLen = m.Length;

                                if (currTagNode == null)
                                {
                                    treeRoots.Add(newTag);
                                }
                                else
                                {
                                    currTagNode.ChildNodes.Add(newTag);
                                    newTag.Parent = currTagNode;
                                }

                                // Move down in the node hierarchy
                                currTagNode = newTag;
                            }
                        }


                        #endregion

                        // Moves past the tag even when it only closed a node, so span and p tag
                        // text never reaches a TextNode.
                        startPos = m.Index + m.Length;
                    }
                }
            }        

            #region Deal with the Trailing TextNode (if any)
            // If there are tokens and they end with a text node, then deal with the last text node.
            if (startPos.HasValue && startPos.Value < html.Length)
            {
                // Text after the last span or p tag goes into the innermost node still open, so an
                // unclosed tag still wraps the trailing text in the output.
                TextNode textNode = new TextNode();
                textNode.StartPos = startPos.Value;
                textNode.Text = html.Substring(textNode.StartPos, html.Length - textNode.StartPos);

                // If the current tag node is null this means that it's a top-level Text node. Otherwise the newTextNode is a child of current tag node.
                if (currTagNode == null)
                {
                    treeRoots.Add(textNode);
                }
                else
                {
                    currTagNode.ChildNodes.Add(textNode);
                    textNode.Parent = currTagNode;
                }
            }

            #endregion

            return treeRoots;
        }

        /// <summary>
        /// Used to get all the style attributes and their values found in the style attribute of a tag.
        /// </summary>
        /// <param name="tagContent">The text within the tags being inspected.</param>
        /// <returns>A dictionary containing found style attributes names and their values. Attribute name is stored as the key and
        /// the attribute value is the value in the dictionary. If no style attribute was found then the return value is null.</returns>
        private Dictionary<string, string> GetStyleAttributes(string tagContent)
        {
            // Null, not an empty dictionary, when no style attribute is found.
            Dictionary<string, string> attrs = null;

            Match m = _findStyleAttr.Match(tagContent);
            
            if (m.Success && m.Groups[_styleValueGroup] != null)
            {
                attrs = new Dictionary<string,string>();

                // After getting the :contents of the style attribute split it into individual attr:value pairs.
                string[] styleAttrs = m.Groups[_styleValueGroup].Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                // Split each attr:value pair and store them intp the result dictionary
                foreach (string styleAttr in styleAttrs)
                {
                    string[] attrName_value = styleAttr.Trim().Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (attrName_value.Length == 2)
                    {
                        attrName_value[0] = attrName_value[0].Trim();
                        attrName_value[1] = attrName_value[1].Trim();
                        // Unlike GetSpanReplacement, every property is kept here without checking
                        // names or values. A repeated property keeps its last value:
                        // "color:red;color:blue" stores blue.
                        attrs[attrName_value[0]] = attrName_value[1];
                    }
                }
            }

            return attrs;
        }

        /// <summary>
        /// Recursive method that goes through the tags previously parsed into a tree of nodes and produces their HTML equivalent.
        /// </summary>
        /// <param name="node">Input node - this can only be either a TextNode, PTagNode or SpanTagNode. If this is a PTagNode or a SpanTagNode, then their
        /// child nodes are iterated to find out textNodes etc. When the HTML for this input node is braught togethet the updated content is appended to the StringBuilder
        /// instance (sb)</param>
        /// <param name="sb">StringBuilder instance to which the output for the input is'node' is appended.</param>
        private void BuildHtml(ParseNode node, StringBuilder sb)
        {
            if (node is TextNode)
            {
                BuildText(node as TextNode, sb);
            }
            else
            {
                // A span node writes no tags of its own; BuildText applies its styles to each
                // piece of text inside it, so a span holding no text disappears. A P node is
                // always closed here, even when the input never closed it.
                if (node is PTagNode)
                {
                    sb.Append("<p>"); // Note: we are not keeping any P tag attributes as we don't really use them for emails.
                }

                if (node is ContainerTagNode)
                {
                    ContainerTagNode parent = node as ContainerTagNode;

                    foreach (ParseNode pn in parent.ChildNodes)
                    {
                        BuildHtml(pn, sb);
                    }
                }

                if (node is PTagNode)
                {
                    sb.Append("</p>");
                }
            }
        }

        /// <summary>
        /// Appends TextNode.Text to StringBuilder instance (sb). This method goes through the ancestor Span nodes and produces
        /// one singe span string that is placed around the TextNode.Text before the output is appended to the sb StringBuilder instance.
        /// This is the method that merges all the style attributes of all the Span tags into a signle one. If the same attribute name
        /// occurs in several Span tags, then only the value of the inner-most Span tag is used.
        /// </summary>
        /// <param name="textNode">Input node - text contained in this node is appended to the sb StringBuilder instance ta the end.</param>
        /// <param name="sb">StringBuilder instance to which the new content (text) is appended.</param>
        private void BuildText(TextNode textNode, StringBuilder sb)
        {
            // If this is a top-level TextNode without any Span tags, then simply append the Text without any generating <SPAN> tags.
            if (textNode.Parent == null) 
            {
                // Text outside any span or p is written back unchanged.
                sb.Append(textNode.Text);
                return;
            }
            // Next collect the style attributes of all the ancestor Span nodes, starting with the inner-most one. If there are multiple Span nodes
            // with the same style attribute, the value of the inner-most one is kept.
            Dictionary<string, string> styleAttrVals = new Dictionary<string,string>();
            bool isInSpanTagScope = false;
            // Walks every span ancestor, passing through P nodes, and keeps the first value seen
            // for each name, so the innermost span wins. For <span style="color:green"><p><span
            // style="color:blue">x</span></p></span> the text gets color:blue.
            for (SpanTagNode parentSpanNode = GetNextParentSpanTagNode(textNode); parentSpanNode != null; parentSpanNode = GetNextParentSpanTagNode(parentSpanNode))
            {
                isInSpanTagScope = true;

                foreach (KeyValuePair<string, string> kv in parentSpanNode.Attributes)
                {
                    if (!styleAttrVals.ContainsKey(kv.Key))
                    {
                        styleAttrVals.Add(kv.Key, kv.Value);
                    }
                }
            }

            // If there are no attributes/vals to output then output a plain SPAN tag (if any)
            if (styleAttrVals.Count == 0) 
            {
                // A span ancestor without styles still yields a bare span around the text. Text
                // whose only ancestors are P nodes is written with no span.
                if (isInSpanTagScope)
                {
                    sb.Append("<span>");
                }

                sb.Append(textNode.Text);

                if (isInSpanTagScope)
                {
                    sb.Append("</span>");
                }
            }
            
            // Assemble a list of attributes/values that are the result of the merger of all the detected SPAN tags' attributes and 
            // values into a single SPAN tag. (e.g. <span style="font-weight:bold;color:green"><span style="font-style:italic;color:blue">TEST</span>3</span>
            // will result in font-style:italic;color:blue;font-weight:bold for TEST (because the inner style atribute value overwrote the outer-most one).
            else
            {
                // Each text node gets its own span, so "a<br />b" inside one span stays one span,
                // while text split by a nested span becomes several sibling spans.
                string styleAttribute = BuildStyleAttribute(styleAttrVals);
                sb.Append("<span ");
                sb.Append(styleAttribute);
                sb.Append(">");
                sb.Append(textNode.Text);
                sb.Append("</span>");
            }
        }

        /// <summary>
        /// Searches the ancestors of the inout 'node' for the SpanTagNode.
        /// </summary>
        /// <param name="node">Input tag node</param>
        /// <returns>The nearest SpanTagNode that is an ancestor of this node. Otherwise null.</returns>
        private SpanTagNode GetNextParentSpanTagNode(ParseNode node)
        {
            // The walk starts at the parent, so passing a span returns the next span above it
            // rather than itself. P nodes on the way are skipped, and null comes back at the top
            // level.
            for (ParseNode currNode = node; currNode.Parent != null; currNode = currNode.Parent)
            {
                if (currNode.Parent is SpanTagNode)
                {
                    return (SpanTagNode)currNode.Parent;
                }
            }

            return null;
        }

        /// <summary>
        /// Assembles a complete HTML style attribute using the style attribute names and values. 
        /// </summary>
        /// <param name="styleAttrValues">Style attributes and their values to be inserted into the style attrbiute HTML.</param>
        /// <returns>Complete style attribute HTML back to the caller.</returns>
        private string BuildStyleAttribute(Dictionary<string, string> styleAttrValues)
        {
            // Builds the whole attribute, name and quotes included: {color:blue, font-weight:bold}
            // gives style="color:blue;font-weight:bold".
            StringBuilder sb = new StringBuilder("style=\"");
            int cnt = 0;
            foreach (KeyValuePair<string, string> kv in styleAttrValues)
            {
                if (cnt > 0) // Only insert the ';' separator after the first style attribute has been inserted into the style HTML
                {
                    sb.Append(";");
                }

                sb.Append(kv.Key);
                sb.Append(":");
                sb.Append(kv.Value);

                cnt++;
            }

            sb.Append("\"");
            return sb.ToString();
        }
	}

}
