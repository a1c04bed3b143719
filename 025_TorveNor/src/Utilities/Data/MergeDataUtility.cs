using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml.Linq;

using TorveNor.Data.DataTypes;
using System.Linq;
using System.IO;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Static helpers that fill named input fields of an HTML template with context data and
    /// inspect or edit those fields. The template must parse as a single XML root element, so every
    /// entry point that loads it can throw on malformed markup unless it catches.
    /// </summary>
    public static class MergeDataUtility
    {
        public static bool TranslateDates() { return false; } // With timezone support, merged dates should not be translated to the timezone of the logged in user. See MergeDataUtility.ToUserTime for related changes. 
        /// <summary>
        /// Returns the value unchanged, so the date conversion in TryToGetDataByPath never shifts a
        /// date even when convertDates is true.
        /// </summary>
        public static DateTime ToUserTime(DateTime dateTime) 
        {
            // Merged dates should not be translated to the current user's timezone. See TranslateDates for related changes.
            return dateTime;
        }

#pragma warning disable CS1591
        static Log log = new Log("Utilities");
#pragma warning restore CS1591

        /// <summary>
        /// Converts the merged value to its text form using the current culture.
        /// </summary>
        /// <param name="value">Carrier for the merged object</param>
        /// <param name="valueText">Carrier for merged object as string</param>
        internal static bool TryToGetTextElement(object value, out string valueText)
        {
            valueText = null;

            try
            {
                //use the "current culture" to get the right toString()  call
                valueText = Convert.ToString(value);
                // A null value yields false, so the field keeps its span with merged="false" and
                // no content.
                return (value != null);
            }
            catch (Exception ex)
            {
                log.LogError(typeof(MergeDataUtility), ex);
                return false;
            }
        }

        public static string GetRawMergedString(string rawInputString, IDictionary<string, object> rootObjects, bool convertDates = true, Dictionary<string, object> forcedValues = null)
        {
            // Merged dates should not be translated to the current user's timezone. See TranslateDates for related changes.
            if (!TranslateDates() & convertDates) convertDates = false;

            if (string.IsNullOrEmpty(rawInputString))
                return string.Empty;

            // remove invalid XML characters, this is needed since XSLT transformation is currently used.
            rawInputString = StringUtils.RemoveInvalidXMLCharacters(rawInputString);

            // Entity nbsp is not defined in XML, so it is masked as escaped text before parsing
            // and restored by FinalizeXElementText at the end. Both calls must stay paired or a
            // literal "<<nbsp>>" leaks into the output.
            TextReader streamReader = new StringReader(SetupXElementText(rawInputString));
            XElement data       = XElement.Load(streamReader);
            List<XElement> docsToMerge = new List<XElement>();

            // Get the values
            foreach (XElement descendant in data.Descendants("input"))
            {
                // Rename to span
                descendant.Name = "span";
                // Add a tag so we know what elements have been converted
                descendant.SetAttributeValue("merged", false);

                // Get the name of the field
                XAttribute dataName = descendant.Attribute("name");

                // If there is no name then just return the tag without changes
                if (dataName != null)
                {
                    // Extract the path
                    string dataPath = dataName.Value;

                    // Clear out the children elements
                    descendant.RemoveNodes();

                    // Get the value
                    // Try to get it from the Data elements
                    object realValue;
                    // Get data by path to support nested types
                    if (TryToGetDataByPath(rootObjects, dataPath, out realValue, convertDates, forcedValues) && (realValue != null))
                    {
                        // Set data we're about to replace as a merged value
                        descendant.SetAttributeValue("merged", true);

                        // We don't need the name (Bug 7569)
                        dataName.Remove();

                        // If so replace, if not merge
                        string imgSrc;
                        // Byte arrays and FileData become an img with a data URI src. The name
                        // attribute was already removed, and the element keeps merged="true".
                        if (TryToGetImageElement(realValue, out imgSrc))
                        {
                            descendant.Name = "img";
                            descendant.SetAttributeValue("src", imgSrc);
                        }
                        else
                        {
                            string realValueString;
                            if (TryToGetTextElement(realValue, out realValueString))
                            {
                                // The value is masked the same way as the template, so an nbsp
                                // inside it also survives the final unmasking.
                                string merge = SetupXElementText(StringUtils.RemoveInvalidXMLCharacters(realValueString));
                                // An HTML document value is inserted as a sibling after the
                                // field's parent rather than inside the field. The field itself is
                                // queued for removal after the loop, because removing it while
                                // Descendants is being enumerated would break the iteration.
                                if (descendant.Parent != null && IsDocument(merge))
                                {
                                    // C-2598: If the data path has been replaced with a HTML document, add it to a list
                                    //         of elements to be merged later. This will keep it from breaking
                                    //         when there are multiple sub-HTML documents.
                                    AddHtmlContent(descendant, merge);
                                    docsToMerge.Add(descendant);
                                }
                                else
                                {
                                    // Added as a string, so XML-like text is escaped and shows as
                                    // literal markup instead of becoming elements.
                                    descendant.Add(merge);
                                }
                            }
                        }
                    }
                }
            }

            // Remove changed descendants
            foreach (XElement item in docsToMerge)
                item.Remove();

            // Fields that had no name or no value stay in the output as spans with merged="false".
            return FinalizeXElementText(data.ToString(SaveOptions.DisableFormatting));
        }

        internal static bool TryToGetDataByPath(IDictionary<string, object> data, string dataPath, out object value, bool convertDates = true, Dictionary<string, object> forcedValues = null)
        {
            // Forced values win over every lookup and skip the date conversion. A forced null
            // still returns true, but GetRawMergedString then treats the field as unmerged.
            if (forcedValues != null && forcedValues.TryGetValue(dataPath, out value))
            {
                return true;
            }

            bool hasValue = false;
            // Order of lookups: an exact key first, then the reflection style path lookup, then
            // the context tree search. The first hit wins.
            if (data.TryGetValue(dataPath, out value))
            {
                hasValue = true;
            }
            else
            {
                // Try to use the reflection style lookup.
                if (DataUtilities.TryGetValue(data, dataPath, out value))
                {
                    hasValue = true;
                }
                else
                {
                    // As the last resort, perform non detailed context data search
                    if (TorveNor.Design.Text.DynamicVariableTreeFactory.TryGetValue(dataPath, MergeDataUtility.ToDataPairArray(data), out value))
                        hasValue = true;
                }
            }

            // This also runs when nothing was found, which is harmless because value is then the
            // default from the failed TryGetValue calls.
            if (convertDates)
            {
                // Handle user to server time conversion, see MergeDataUtility.TranslateDates
                if (value is DateTime || (value is DateTime? && value != null))
                {
                    value = ToUserTime((DateTime)value);
                }
            }

            return hasValue;
        }

        internal static bool TryToGetImageElement(object value, out string imageSrc)
        {
            imageSrc = null;
            byte[] imageData = value as byte[];
            if (imageData != null)
            {
                imageSrc = StringUtils.ConvertImageToDataURI(imageData);
                return true;
            }

            FileData fileData = value as FileData;
            if (fileData != null)
            {
                imageSrc = StringUtils.ConvertImageToDataURI(fileData.Contents);
                return true;
            }
            // Not an image
            return false;
        }


        /// <summary>
        /// Masks common entities with "||" so that ReplaceHtmlEntities leaves them alone and the
        /// XML parser does not resolve them. ReverseCleanupStringForDataFields must undo exactly
        /// the same set. For example, "&amp;amp;" becomes "&amp;a||mp;" and then "&amp;amp;" again.
        /// </summary>
        private static string CleanupStringForDataFields(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return input;
            return input
                .Replace("&nbsp;", "&nb||sp;")
                .Replace("&amp;", "&a||mp;")
                .Replace("&apos;", "&ap||os;")
                .Replace("&quot;", "&qu||ot;")
                .Replace("&lt;", "&l||t;")
                .Replace("&gt;", "&g||t;");
        }
        // Keeping this seperate for readability - we know it's not actually "dirty" in the desired way.
        //  It's something we do exclusively to handle unusual character combinations without serializer issues.
        private static string ReverseCleanupStringForDataFields(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return input;
            return input
                .Replace( "&nb||sp;", "&nbsp;")
                .Replace("&a||mp;",   "&amp;")
                .Replace("&ap||os;",  "&apos;")
                .Replace("&qu||ot;",  "&quot;")
                .Replace("&l||t;", "&lt;")
                .Replace( "&g||t;", "&gt;");
        }

        public static string[] GetDataFields(string rawInputString, bool disctinct = true)
        {
            string[] toReturn;
            // Empty input gives an empty array, never null.
            if (string.IsNullOrEmpty(rawInputString))
                return new string[0];

            // Grab all the original input values
            using (TextReader streamReader = new StringReader(StringUtils.ReplaceHtmlEntities(CleanupStringForDataFields(rawInputString))))
            {
                XElement data = null;
                try
                {
                    data = XElement.Load(streamReader);
                }
                catch
                {
                    // Markup that does not parse is treated as an empty body, so it yields no
                    // fields instead of an exception.
                    data = XElement.Parse("<body/>");
                }

                IEnumerable<string> resultSet = data.Descendants("input")
                    .Select(xe => xe.Attribute("name"))
                    .Where(xa => (xa != null) && !string.IsNullOrEmpty(xa.Value))
                    .Select(xa => xa.Value);

                // Names keep document order. With distinct on, only the first occurrence of each
                // name is kept.
                toReturn = disctinct ? resultSet.Distinct().ToArray() : resultSet.ToArray();
            }

            return toReturn;
        }

        public static string RenameField(string rawInputString, string oldName, string newName)
        {
            if (string.IsNullOrEmpty(rawInputString))
                return rawInputString;

            // Grab all the original input values
            using (TextReader streamReader = new StringReader(StringUtils.ReplaceHtmlEntities(SetupXElementText(rawInputString))))
            {
                XElement data = null;
                try
                {
                    data = XElement.Load(streamReader);
                }
                catch
                {
                    data = XElement.Parse("<body/>");
                }

                // Matches the field named oldName and fields whose path starts with oldName followed by
                // ".", and replaces only the leading oldName. With oldName "A" and newName "B", the
                // names "A.X" and "AA" become "B.X" and "AA".
                IEnumerable<XElement> resultSet = data.Descendants("input")
                    .Where(xe => xe.Attribute("name") != null && xe.Attribute("name").Value != null && (xe.Attribute("name").Value == oldName || xe.Attribute("name").Value.StartsWith(oldName + ".")));

                foreach (XElement element in resultSet)
                {
                    element.Attribute("name").Value = newName + element.Attribute("name").Value.Substring(oldName.Length);
                }

                // When parsing failed, the result is the "<body/>" fallback and the original
                // template is lost.
                return FinalizeXElementText(data.ToString(SaveOptions.DisableFormatting));
            }
        }

        public static string RemoveDataField(string rawInputString, string columnToBeRemoved)
        {
            if (string.IsNullOrEmpty(rawInputString))
                return string.Empty;

            List<XElement> elementsToRemove = new List<XElement>();

            TextReader tr = new StringReader(SetupXElementText(rawInputString));
            XElement data = XElement.Load(tr);
            // This compares the first attribute, whichever it is, not the name attribute
            // specifically. An input with no attributes makes FirstAttribute null and throws.
            elementsToRemove.AddRange(data.Descendants("input").Where(s => s.FirstAttribute.Value == columnToBeRemoved));
            // The column name is inserted unescaped, so a name containing '<' or '&' makes
            // XElement.Parse throw.
            string itemToReplace = string.Format("<span>{0}</span>", columnToBeRemoved);
            foreach (XElement elementToRemove in elementsToRemove)
                elementToRemove.ReplaceWith(XElement.Parse(itemToReplace));

            return FinalizeXElementText(data.ToString(SaveOptions.DisableFormatting));
        }

        public static bool TryGetDataFields(string rawInputString, out string[] dataFields, bool distinct = true)
        {
            try
            {
                dataFields = GetDataFields(rawInputString, distinct);
                return true;
            }
            catch
            {
                dataFields = new string[0];
                return false;
            }
        }

        /// <summary>
        /// Cache of results keyed by the full template text. It is cleared at most once every 5
        /// minutes, and only when a lookup misses. The static dictionary is a concurrent one, so it can
        /// be used by several threads at once.
        /// </summary>
        private static ConcurrentDictionary<string, object> isEmpty = new ConcurrentDictionary<string, object>();
        private static DateTime mergeUpdateDate = DateTime.MinValue;
        public static bool IsEmpty(string rawInputString)
        {
            if (string.IsNullOrEmpty(rawInputString))
                return true;
            try
            {
                object cachedIsEmptyValue = null;
                isEmpty.TryGetValue(rawInputString, out cachedIsEmptyValue);
                if (cachedIsEmptyValue != null)
                {
                    // A cached false is returned as well. The cached values are never null, so the
                    // null check only catches a missing key.
                    return (bool)cachedIsEmptyValue;
                }
                else if (mergeUpdateDate.AddMinutes(5) < DateUtilities.Now())
                {
                    isEmpty = new ConcurrentDictionary<string, object>();
                    mergeUpdateDate = DateUtilities.Now();
                }

                XElement data = null;
                using (TextReader streamReader = new StringReader(StringUtils.CleanupHtml(rawInputString.Replace("&nbsp;", ""))))
                {
                    data = XElement.Load(streamReader);
                }

                if (data == null)
                    return true;
                // Only a document whose root is html can count as non-empty. Any other root is
                // reported as empty.
                if (data.Name != "html") //C-1078: Add a new check here - its possible that the context object might have an input element
                    return true;

                // A remaining input field means the template still has unfilled fields, so it is
                // not empty.
                if (data.Descendants().FirstOrDefault(e => e.Name == "input") != null)
                {
                    return false;
                }
                string visibleText = string.Concat(data.Descendants().Where(e => e.Name == "input" || e.Name == "span" || e.Name == "img" || e.Name == "a" || e.Name == "p").Select(e => e.Value).ToArray());
                // Zero-width spaces count as blank, so text made only of them is empty.
                visibleText = visibleText.Replace('\u200B', ' ').Trim();
                bool empty = string.IsNullOrEmpty(visibleText.Trim());
                isEmpty[rawInputString] = empty;
                return empty;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Templates that fail to parse are cached and reported as empty.
                isEmpty[rawInputString] = true;
                return true;
            }
        }

        private static bool IsDocument(string rawInputString)
        {
            // A cheap check before parsing: only text that starts with '<' is tried as XML.
            if(string.IsNullOrWhiteSpace(rawInputString) || !rawInputString.Trim().StartsWith("<"))
                return false;
            try
            {
                string result = SetupXElementText(rawInputString);
                result = StringUtils.EncodeAmpersandInHtml(result);
                TextReader streamReader = new StringReader(result);
                XElement data = XElement.Load(streamReader);
                
                return data.Name == "html";
            }
	        catch (Exception ex)
	        {
                // Only values that begin with "<html" and still fail to parse are logged.
                if(rawInputString.StartsWith("<html")) // Added to avoid spamming database with logs of parse errors in values that aren't valid HTML anyway.
                    log.LogError(typeof(MergeDataUtility), ex, "Text is not recognized as HTML");
		        return false;
	        }
        }

        private static TorveNor.ServiceLayer.Services.ContextData.DataPair[] ToDataPairArray(IDictionary<string, object> data)
        {
            if (data == null)
                return new TorveNor.ServiceLayer.Services.ContextData.DataPair[0];
            return
                data.Select(
                    p =>
                        new TorveNor.ServiceLayer.Services.ContextData.DataPair {Name = p.Key, OutputValue = p.Value})
                    .ToArray();
        }

        /// <summary>
        /// Must be undone by FinalizeXElementText after serialising. The escaped form is what
        /// XElement writes for the text "&lt;&lt;nbsp&gt;&gt;".
        /// </summary>
        private static string SetupXElementText(this string html)
        {
            return html.Replace(@"&nbsp;", @"&lt;&lt;nbsp&gt;&gt;");
        }

        private static string FinalizeXElementText(this string html)
        {
            return html.Replace(@"&lt;&lt;nbsp&gt;&gt;", @"&nbsp;");
        }

        /// <summary>
        /// Finds the content in the HTML document and adds it as HTML to the HTML output.
        /// </summary>
        /// <remarks>
        /// If the content in the document is not valid XML, this method will add it as a simple text output.
        /// </remarks>
        /// <param name="data">The <see cref="XElement"/> to add a child element to.</param>
        /// <param name="htmlDocument">The markup of an HTML document.</param>
        /// <seealso cref="StringUtils.GetBodyInnerHtml">StringUtils.GetBodyInnerHtml(string)</seealso>
        private static void AddHtmlContent(this XElement data, string htmlDocument)
        {
            string html = StringUtils.GetBodyInnerHtml(htmlDocument);
            // Whitespace-only bodies add nothing. The insertion point is after the parent, so it
            // needs a parent.
            if (data.Parent != null && !string.IsNullOrWhiteSpace(html))
            {
                try
                {
                    html = StringUtils.EncodeAmpersandInHtml(html);
                    XElement htmlDocText = XElement.Parse(html, LoadOptions.PreserveWhitespace);
                    data.Parent.AddAfterSelf(htmlDocText);
                }
                catch
                {
                    // Try again with explicit span wrapper
                    try
                    {
                        // Wrapping covers body content with several root nodes or plain text,
                        // which fail to parse as a single element.
                        XElement htmlDocText = XElement.Parse(string.Format("<span>{0}</span>", html), LoadOptions.PreserveWhitespace);
                        data.Parent.AddAfterSelf(htmlDocText);
                    }
                    catch (Exception e)
                    {
                        // If for some reason the content is still erroring, log the error and add the content simply as a value.
                        log.LogError(typeof(MergeDataUtility), e, "Error parsing HTML body as XML");
                        // As a last resort the content goes in as text, so the markup is escaped
                        // and shown literally.
                        data.Parent.AddAfterSelf(html);
                    }
                }
            }
        }

        public static bool TryToMerge(string rawInputString, IDictionary<string, object> rootObjects, out string resultString, bool convertDates = true)
        {
            // On failure the caller gets the unmerged input back together with false.
            resultString = rawInputString;
            try
            {
                resultString = GetRawMergedString(rawInputString, rootObjects, convertDates, null);
                return true;
            }
            catch {
                return false;
            }
        }
    }
}
