using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Utilities.Data
{
    public static class MergeDataUtility
    {
        static private Log log = new Log("Utilities");

        /// <summary>
        /// Indicates whether merged dates are converted to the user's time zone. Currently always false.
        /// </summary>
        public static bool TranslateDates()
        {
            return false;
        }

        public static DateTime ToUserTime(DateTime dateTime)
        {
            return dateTime;
        }

        internal static bool TryToGetTextElement(object value, out string valueText)
        {
            valueText = null;
            try
            {
                valueText = Convert.ToString(value);

                return value != null;
            }
            catch (Exception ex)
            {
                log.LogError(typeof(MergeDataUtility), ex);
                return false;
            }
        }

        /// <summary>
        /// Translates a merge field string into the final resulting value. For example: "&lt;input name="bob" /&gt;" will become "Robert" where "bob" is a dynamic variable with a value of "Robert".
        /// </summary>
        /// <param name="rawInputString">Merge field formatted string.</param>
        /// <param name="rootObjects">Objects containing dynamic variables.</param>
        /// <param name="convertDates">A flag indicating whether to convert dates to user time</param>
        /// <param name="forcedValues">forced values for a certain path</param>
        /// <returns>A string with merge fields replaced by the resulting contents.</returns>
        public static string GetRawMergedString(string rawInputString, IDictionary<string, object> rootObjects, bool convertDates = true, Dictionary<string, object> forcedValues = null)
        {
            return GetRawMergedString(rawInputString, rootObjects.Select(p => new DataPair() { Name = p.Key, OutputValue = p.Value }).ToArray(), convertDates, forcedValues);
        }

        /// <summary>
        /// Translates a merge field string into the final resulting value. For example: "&lt;input name="bob" /&gt;" will become "Robert" where "bob" is a dynamic variable with a value of "Robert".
        /// </summary>
        /// <param name="rawInputString">Merge field formatted string.</param>
        /// <param name="rootObjects">Objects containing dynamic variables.</param>
        /// <param name="convertDates">A flag indicating whether to convert dates to user time</param>
        /// <param name="forcedValues">forced values for a certain path</param>
        /// <returns>A string with merge fields replaced by the resulting contents.</returns>
        public static string GetRawMergedString(string rawInputString, DataPair[] rootObjects, bool convertDates = true, Dictionary<string, object> forcedValues = null)
        {
            // Date conversion is forced off whenever TranslateDates reports false, whatever the
            // caller passed.
            if (!TranslateDates() && convertDates) convertDates = false;

            if (String.IsNullOrEmpty(rawInputString))
                return String.Empty;
            // Characters that are invalid in XML are stripped first, since XElement.Load would
            // throw on them.
            rawInputString = StringUtils.RemoveInvalidXMLCharacters(rawInputString);
            // &nbsp; is not a predefined XML entity, so it is swapped for an escaped marker before
            // parsing and restored by FinalizeXElementText.
            TextReader tr = new StringReader(rawInputString.SetupXElementText());
            XElement root = XElement.Load(tr);
            List<XElement> documentsToRemove = new List<XElement>();
            foreach (XElement data in root.Descendants("input"))
            {
                // The element is renamed to a span before lookup, so a field with no matching
                // value still renders as an empty inline span rather than an input box.
                data.Name = "span";   // Change the element type to a 'span' so merged data fields do not break line flow in Html
                // Every field starts marked as unmerged; only a found, non-null value flips this
                // to true below.
                data.SetAttributeValue("merged", false);
                XAttribute nameAtt = data.Attribute("name");
                if (nameAtt != null)
                {
                    string dataFieldName = nameAtt.Value;
                    // Existing child content is cleared even when no value is found, so
                    // placeholder text never survives the merge.
                    data.RemoveNodes();
                    object value;
                    if (TryToGetDataByPath(rootObjects, dataFieldName, out value, convertDates, forcedValues) && value != null)
                    {
                        data.SetAttributeValue("merged", true);
                        // The name attribute is removed only once a value is found, so unmerged
                        // spans keep their field name.
                        nameAtt.Remove();
                        string src;
                        // Byte arrays and FileData become an inline image through a data URI; any
                        // other value falls through to text.
                        if (TryToGetImageElement(value, out src))   //Display an an Image by setting the data XElement to 'src' as the imagesrc
                        {
                            data.Name = "img";   // Change the element type to an 'img'
                            data.SetAttributeValue("src", src);
                        }
                        else
                        {
                            string valueText = null;
                            if (TryToGetTextElement(value, out valueText))
                            {
                                string elementText = StringUtils.RemoveInvalidXMLCharacters(valueText).SetupXElementText();
                                // A value that parses as a whole html document has its body
                                // inserted after the field's parent, and the field itself is
                                // queued for removal.
                                if (data.Parent != null && IsDocument(elementText))
                                {
                                    data.AddHtmlContent(elementText);
                                    // Removal is deferred until the loop ends because removing
                                    // elements while Descendants is being enumerated would disturb
                                    // the iteration.
                                    documentsToRemove.Add(data);
                                }
                                else
                                {
                                    // Plain text is added as a text node, so LINQ to XML escapes
                                    // any markup it contains.
                                    data.Add(elementText);
                                }
                            }
                        }
                    }
                }
            }
            foreach (XElement node in documentsToRemove)
            {
                node.Remove();
            }
            string resultStr = root.ToString(SaveOptions.DisableFormatting);
            // Restores the &nbsp; entities that SetupXElementText replaced before parsing.
            return resultStr.FinalizeXElementText();
        }

        /// <summary>
        /// Attempts to get data value by path specification.
        /// </summary>
        /// <param name="data">Objects containing dynamic variables.</param>
        /// <param name="dataPath">A path specification to the data that is desired.</param>
        /// <param name="value">The value associated with the specified path.</param>
        /// <param name="convertDates">A flag indicating whether to convert dates to user time</param>
        /// <param name="forcedValues">dictionary of forced values of a path.</param>
        /// <returns>Returns true if and only if (iff) the data path was valid and associated with a non-null value.</returns>
        internal static bool TryToGetDataByPath(DataPair[] data, string dataPath, out object value, bool convertDates = true, Dictionary<string, object> forcedValues = null)
        {
            // A forced value wins over every other source and counts as found even when it is
            // null.
            if (forcedValues != null && forcedValues.TryGetValue(dataPath, out value))
            {
                return true;
            }
            bool valueFound = false;
            // An exact name match, ignoring case, is tried before the path-based lookups.
            DataPair pair = data.FirstOrDefault(o => String.Equals(o.Name, dataPath, StringComparison.OrdinalIgnoreCase));

            if (pair != null)
            {
                value = pair.OutputValue;
                valueFound = true;
            }
            else
            {
                if (DataUtilities.TryGetValue(data, dataPath, out value))
                    valueFound = true;
                else
                {
                    if (DynamicVariableTreeFactory.TryGetValue(dataPath, data, out value))
                        valueFound = true;
                }
            }

            if (convertDates)
            {
                // A boxed nullable DateTime is either null or a plain boxed DateTime, so the cast
                // below only runs on a non-null value.
                if (value is DateTime || (value is DateTime?) && value != null)
                {
                    value = ToUserTime((DateTime)value);
                }
            }

            // The result reports whether a source matched, not whether the value is non-null;
            // callers check null separately.
            return valueFound;
        }

        /// <summary>
        /// This method attempts to convert the value into an inline image source.
        /// </summary>
        /// <param name="value">This object may be POCO (byte []) or a FileData object</param>
        /// <param name="imageSrc">The representational src attribute, to be embedded inline on the target html.</param>
        /// <returns></returns>
        internal static bool TryToGetImageElement(object value, out string imageSrc)
        {
            imageSrc = null;
            byte[] imageBytes = value as byte[];

            if (imageBytes != null)
            {
                imageSrc = StringUtils.ConvertImageToDataURI(imageBytes);
                return true;
            }
            else
            {
                FileData imageData = value as FileData;
                if (imageData != null)
                {
                    imageSrc = StringUtils.ConvertImageToDataURI(imageData.Contents);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Used only to prepare text for field listing, so dropping these entities
        /// loses text that is never written back as content.
        /// </summary>
        private static string CleanupStringForDataFields(string input)
        {
            if (String.IsNullOrWhiteSpace(input))
                return input;

            // For example "a&amp;b" becomes "ab"; the entity text is deleted, not decoded.
            return input.Replace("&nbsp;", "")
                        .Replace("&amp;", "")
                        .Replace("&apos;", "")
                        .Replace("&quot;", "");
        }

        /// <summary>
        /// Gets an array of distinct data field names.
        /// </summary>
        /// <param name="rawInputString">XHTML file with merge fields.</param>
        /// <param name="disctinct">Should it return only the disctinct ones?</param>
        /// <returns>An array of strings which is the list of distinct data field names used in the XHTML file.</returns>
        public static string[] GetDataFields(string rawInputString, bool disctinct = true)
        {
            if (String.IsNullOrEmpty(rawInputString))
                return new string[0];

            using (TextReader tr = new StringReader(StringUtils.ReplaceHtmlEntities(CleanupStringForDataFields(rawInputString))))
            {
                XElement root = null;
                // Unparsable input is treated as an empty body, so the result is empty rather than
                // an exception.
                try { root = XElement.Load(tr); }
                catch { root = XElement.Parse("<body/>"); }

                var result = from xe in root.Descendants("input")
                             let dataField = xe.Attribute("name")
                             where dataField != null && !string.IsNullOrEmpty(dataField.Value)
                             select dataField.Value;

                // Duplicate names are kept in document order when distinct is false.
                return disctinct ? result.Distinct().ToArray() : result.ToArray();
            }
        }

        /// <summary>
        /// Renames a merge field input in an XHTML file.
        /// </summary>
        /// <param name="rawInputString">The XHTML file.</param>
        /// <param name="oldName">The name before.</param>
        /// <param name="newName">The new name.</param>
        /// <returns>Returns the merge field formatted XHTML file with the new name.</returns>
        public static string RenameField(string rawInputString, string oldName, string newName)
        {
            if (String.IsNullOrEmpty(rawInputString))
                return rawInputString;

            using (TextReader tr = new StringReader(StringUtils.ReplaceHtmlEntities(rawInputString.SetupXElementText())))
            {
                XElement root = null;
                try { root = XElement.Load(tr); }
                catch { root = XElement.Parse("<body/>"); }

                // Matches the field named oldName and fields whose path starts with oldName
                // followed by ".", so renaming "a" changes "a.b" but not "ab".
                IEnumerable<XElement> xElements = (from xe in root.Descendants("input")
                                                  where xe.Attribute("name") != null && xe.Attribute("name").Value != null && (xe.Attribute("name").Value == oldName || xe.Attribute("name").Value.StartsWith(oldName + "."))
                                                  select xe).ToList();

                foreach (XElement xe in xElements)
                {
                    // Only the leading oldName is replaced; "a.a" renamed from "a" to "b" becomes "b.a".
                    xe.Attribute("name").Value = newName + xe.Attribute("name").Value.Substring(oldName.Length);
                }
                return root.ToString(SaveOptions.DisableFormatting).FinalizeXElementText();
            }
        }

        /// <summary>
        /// Removes a field from an XHTML rawInputString.
        /// </summary>
        /// <param name="rawInputString">The XHTML file to remove the field from.</param>
        /// <param name="columnToBeRemoved">The name of the column to remove.</param>
        /// <returns></returns>
        public static string RemoveDataField(string rawInputString, string columnToBeRemoved)
        {
            if (String.IsNullOrEmpty(rawInputString))
                return String.Empty;

            List<XElement> xElementsToRemove = new List<XElement>();
            TextReader tr = new StringReader(rawInputString.SetupXElementText());
            XElement root = XElement.Load(tr);

            // Matches on the element's first attribute rather than on name; an input with no
            // attributes makes FirstAttribute null and throws.
            xElementsToRemove.AddRange(from s in root.Descendants("input") where s.FirstAttribute.Value == columnToBeRemoved select s);

            // Each removed field is replaced by a span holding the field name as literal text.
            string tempValue = string.Format("<span>{0}</span>", columnToBeRemoved);

            foreach (var xElementToRemove in xElementsToRemove)
                xElementToRemove.ReplaceWith(XElement.Parse(tempValue));

            return root.ToString(SaveOptions.DisableFormatting).FinalizeXElementText();
        }

        /// <summary>
        /// Try to get all date field names used in an XHTML file.
        /// </summary>
        /// <param name="rawInputString">The XHTML file.</param>
        /// <param name="dataFields">An output array of the found merge fields.</param>
        /// <param name="distinct">Should it return only the disctinct ones?</param>
        /// <returns>Returns true if it succeeds and false otherwise.</returns>
        public static bool TryGetDataFields(string rawInputString, out string[] dataFields, bool distinct = true)
        {
            // Any failure, including unparsable input, yields an empty array and false instead of
            // an exception.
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
        /// Checks to see if a string is "empty" or consititly of whitespace or empty html. It also checks 
        /// to determine if the string does not have any rendered data within it. 
        /// </summary>
        /// <param name="rawInputString"></param>
        /// <returns></returns>
        /// <remarks>Calling this too many times can cause memory issues</remarks>
        public static bool IsEmpty(string rawInputString)
        {
            if (string.IsNullOrEmpty(rawInputString))
                return true;

            try
            {
                object cachedIsEmptyValue = null;

                // Results are cached by the full input string, so repeated checks of the same
                // template skip parsing.
                isEmpty.TryGetValue(rawInputString, out cachedIsEmptyValue);

                if (cachedIsEmptyValue != null)
                {
                    return (Boolean)cachedIsEmptyValue;
                }

                // The cache is discarded at most every five minutes, and only when a lookup
                // misses; the map grows with each distinct string until then.
                if (mergeUpdateDate.AddMinutes(5) < DateUtilities.Now())
                {
                    isEmpty = new ConcurrentDictionary<string, object>();
                    mergeUpdateDate = DateUtilities.Now();
                }

                XElement root = null;
                using (TextReader tr = new StringReader(StringUtils.CleanupHtml(rawInputString.Replace("&nbsp;", ""))))
                {
                    root = XElement.Load(tr);
                }
                if (root == null)
                    return true;

                // Any root other than html counts as empty.
                if (root.Name != "html")
                    return true;

                // A remaining input field means unmerged data, so the template is not empty.
                if (root.Descendants().FirstOrDefault(e => e.Name == "input") != null)
                    return false;

                string visibleText = string.Concat(root.Descendants()
                                .Where(e => e.Name == "input" || e.Name == "span" || e.Name == "img"
                                 || e.Name == "a" || e.Name == "p").Select(e => e.Value).ToArray());

                //Replace Zero Width space
                visibleText = visibleText.Replace('\u200B', ' ').Trim();

                bool isEmptyBool = String.IsNullOrEmpty(visibleText.Trim());
                isEmpty[rawInputString] = isEmptyBool;
                return isEmptyBool;
            }
            catch(Exception ex) 
            {
                log.Error(ex);
                // Unparsable input is cached as empty, so the same string does not throw again
                // within the cache window.
                isEmpty[rawInputString] = true;
                return true;
            }
          
        }

        private static bool IsDocument(string rawInputString)
        {
            // Cheap prefilter: text that does not start with a tag is never parsed.
            if (String.IsNullOrWhiteSpace(rawInputString) || !rawInputString.Trim().StartsWith("<"))
                return false;

            try
            {
                string nbspWorkAround = rawInputString.SetupXElementText();
                nbspWorkAround = StringUtils.EncodeAmpersandInHtml(nbspWorkAround);
                using (TextReader tr = new StringReader(nbspWorkAround))
                {
                    XElement root = XElement.Load(tr);

                    return root.Name == "html";
                }
            }
            catch (Exception ex)
            {
                // The error is logged only when the text claims to be html; other markup quietly
                // counts as not a document.
                if (rawInputString.StartsWith("<html"))
                    log.LogError(typeof(MergeDataUtility), ex, "Text is not recognized as HTML");
                return false;
            }
        }

        /// <summary>
        /// Turns &amp;nbsp; into escaped text that survives XML parsing; FinalizeXElementText
        /// reverses it.
        /// </summary>
        private static string SetupXElementText(this String html)
        {
            return html.Replace("&nbsp;", "&lt;&lt;nbsp&gt;&gt;");
        }

        private static string FinalizeXElementText(this String html)
        {
            return html.Replace("&lt;&lt;nbsp&gt;&gt;", "&nbsp;");
        }

        private static void AddHtmlContent(this XElement data, string htmlDocument)
        {
            // Only the body's inner markup is inserted; nothing is added when the body is blank or
            // the field has no parent.
            String htmlDocBody = StringUtils.GetBodyInnerHtml(htmlDocument);
            if (data.Parent != null && !String.IsNullOrWhiteSpace(htmlDocBody))
            {
                try
                {
                    htmlDocBody = StringUtils.EncodeAmpersandInHtml(htmlDocBody);
                    XElement bodyXmlElement = XElement.Parse(htmlDocBody, LoadOptions.PreserveWhitespace);
                    data.Parent.AddAfterSelf(bodyXmlElement);
                }
                catch
                {
                    // Body markup with several top-level elements is not one XML element, so it is
                    // retried wrapped in a span.
                    try
                    {
                        XElement bodyXmlElement = XElement.Parse(string.Format("<span>{0}</span>", htmlDocBody), LoadOptions.PreserveWhitespace);
                        data.Parent.AddAfterSelf(bodyXmlElement);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(typeof(MergeDataUtility), ex, "Error parsing HTML body as XML");
                        // As a last resort the markup is added as text, which LINQ to XML escapes
                        // rather than rendering.
                        data.Parent.AddAfterSelf(htmlDocBody);
                    }
                }
            }
        }

        /// <summary>
        /// Attempts to merge the raw input string with the specified root data objects.
        /// </summary>
        /// <param name="rawInputString">The merge field input string.</param>
        /// <param name="rootObjects">The objects containing dynamic variables.</param>
        /// <param name="resultString">The merged string result.</param>
        /// <param name="convertDates">A flag indicating whether to convert dates to user time</param>
        /// <returns>Returns true if and only if (iff) the merge worked.</returns>
        public static bool TryToMerge(string rawInputString, DataPair[] rootObjects, out string resultString, bool convertDates = true)
        {
            // On failure the caller gets the unchanged input back together with false.
            resultString = rawInputString;
            try
            {
                resultString = GetRawMergedString(rawInputString, rootObjects, convertDates);
                return true;
            }
            catch
            {
                //suppress the exception
                return false;
            }
        }

        private static DateTime mergeUpdateDate = DateTime.MinValue;
        private static ConcurrentDictionary<string, object> isEmpty = new ConcurrentDictionary<string, object>();
    }
}
