/*
 * Merges values into stored HTML templates: each <input name=...> placeholder gets the value found
 * by that path in a data dictionary, and each <xfield id=...> gets the text or image from a field
 * extension. Both merge paths wrap XML parsing between SetupXElementText and FinalizeXElementText
 * so that &nbsp; survives, and both mark each placeholder with a merged attribute. A value that is
 * a whole HTML document has its body inserted after the placeholder's parent, and the placeholder
 * is removed after the walk over descendants ends. Other helpers list, rename or strip placeholder
 * fields, find fields that the data descriptions lack, and decide, through a cache reset every
 * five minutes, whether a template holds any content.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Design.Text;
using System.Xml.Linq;
using TorveNor.Data;
using System.IO;
using TorveNor.Data.ORMapper;
using System.Collections;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.Messaging;
using System.Xml.XPath;
using TorveNor.Data.DataTypes;

namespace TorveNor.Utilities.Data
{
    public static class MergeDataUtility
    {
        /// <summary>
        /// The five-minute stamp and the emptiness cache below are static and shared by every
        /// caller; the cache is a concurrent map, so callers on several threads can use it at once.
        /// </summary>
        private static Log log = new Log("Utilities");
        /// <summary>
        /// Time of the last cache reset. Starting at MinValue means the first cache miss in IsEmpty
        /// always clears the cache and sets the stamp.
        /// </summary>
        private static DateTime mergeUpdateDate = DateTime.MinValue;
        /// <summary>
        /// Maps a raw template string to a boxed bool. Storing object lets a missing key come back
        /// as null from TryGetValue. The whole map is replaced rather than cleared when it expires.
        /// </summary>
        private static ConcurrentDictionary<string, object> isEmpty = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Reads the settings on every call. GetRawMergedString uses the result to turn off date
        /// conversion when time zone translation is disabled.
        /// </summary>
        public static bool TranslateDates()
        {
            Settings settings = Settings.GetSettings();
            return settings.UseTimeZoneTranslation;
        }

        public static DateTime ToUserTime(DateTime dateTime)
        {
            return DateUtilities.ToUserTime(dateTime);
        }

        /// <summary>
        /// Walks every &lt;xfield&gt; element. An id with no matching extension throws inside the
        /// per-field try, so that field gets "[MERGE ERROR]" and the remaining fields still merge.
        /// A field without an id, or whose extension is neither a text nor an image extension,
        /// keeps its name and content and only gains merged="false".
        /// </summary>
        public static string MergeFieldExtensions(TextMerge textMerge, string rawInputString, DataPair[] rootObjects)
        {
            if (string.IsNullOrEmpty(rawInputString))
            {
                return string.Empty;
            }

            XElement doc = XElement.Load(new StringReader(rawInputString.SetupXElementText()));
            List<XElement> documentsToRemove = new List<XElement>();

            foreach (XElement field in doc.Descendants("xfield"))
            {
                // Set first so that a field that fails, or that yields an empty result, ends up
                // with merged="false".
                field.SetAttributeValue("merged", false);
                try
                {
                    string id = null;
                    XAttribute attribute = field.Attribute("id");
                    if (attribute != null)
                    {
                        id = attribute.Value;
                    }
                    if (!string.IsNullOrEmpty(id))
                    {
                        AbstractMergeFieldExtension mergeField = textMerge.GetFieldExtensionById(id);
                        if (mergeField == null)
                        {
                            throw new LoggedException("The field extension with Id: '" + id + "' not found");
                        }

                        AbstractTextMergeFieldExtension textMergeField = mergeField as AbstractTextMergeFieldExtension;
                        if (textMergeField != null)
                        {
                            string result = null;

                            // Renamed before calling the extension, so a field whose extension
                            // throws is already a span when the outer catch appends the error
                            // text.
                            field.Name = "span";
                            try
                            {
                                result = textMergeField.GetMergeText(rootObjects);
                            }
                            catch (Exception e)
                            {
                                throw new LoggedException(string.Format("Error merging the field extension '{0}, Id:{1}", textMergeField.Name, textMergeField.Id), e);
                            }
                            finally
                            {
                                // Runs whether or not the extension threw: the placeholder's
                                // children and its id attribute are always dropped, so the old
                                // content never reaches the output.
                                field.RemoveNodes();
                                attribute.Remove();
                            }

                            if (!string.IsNullOrEmpty(result))
                            {
                                string htmlResult = result.SetupXElementText();
                                field.SetAttributeValue("merged", true);
                                // IsDocument is true only when the text parses with a root element
                                // named html. In that case the body goes after the parent and this
                                // field is queued for removal. Any other text is added as a text
                                // node, so its markup is escaped on serialization.
                                if (field.Parent != null && htmlResult.IsDocument())
                                {
                                    field.AddHtmlContent(htmlResult);
                                    documentsToRemove.Add(field);
                                }
                                else
                                {
                                    field.Add(htmlResult);
                                }
                            }
                        }
                        else
                        {
                            AbstractImageMergeFieldExtension imageMergeField = mergeField as AbstractImageMergeFieldExtension;
                            if (imageMergeField != null)
                            {
                                string result = null;

                                // The image branch mirrors the text branch: the field becomes
                                // <img>, and a null byte array leaves an empty img with
                                // merged="false".
                                field.Name = "img";
                                try
                                {
                                    byte[] imageContents = imageMergeField.GetImage(rootObjects);
                                    if (imageContents != null)
                                    {
                                        result = StringUtils.ConvertImageToDataURI(imageContents);
                                    }
                                }
                                catch (Exception e)
                                {
                                    throw new LoggedException(string.Format("Error merging the field extension '{0}, Id:{1}", imageMergeField.Name, imageMergeField.Id), e);
                                }
                                finally
                                {
                                    field.RemoveNodes();
                                    attribute.Remove();
                                }

                                if (!string.IsNullOrEmpty(result))
                                {
                                    field.SetAttributeValue("merged", true);
                                    field.SetAttributeValue("src", result);

                                    // Width and height are written only when the extension asks
                                    // for a fixed size; otherwise the img carries only src and
                                    // merged.
                                    if (imageMergeField.SetSize)
                                    {
                                        field.SetAttributeValue("width", imageMergeField.Width);
                                        field.SetAttributeValue("height", imageMergeField.Height);
                                    }

                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The outer catch for one field, which holds the lookup, the merge and the
                    // content insertion. It logs the error and leaves the marker text in that
                    // field.
                    log.Warn("Merge failed", e);
                    field.Add("[MERGE ERROR]");
                }
            }

            // Removal waits until the loop is done so the tree does not change while Descendants
            // is still being enumerated.
            foreach (XElement doccc in documentsToRemove)
            {
                doccc.Remove();
            }
            string tst = doc.ToString(SaveOptions.DisableFormatting);
            string resultString = tst.FinalizeXElementText();
            return resultString;
        }

        /// <summary>
        /// Looks first for a DataPair whose Name equals the full path, then falls back to
        /// DataUtilities path resolution. For example, a pair named exactly "Order.Total" wins
        /// before any path lookup happens.
        /// </summary>
        internal static bool TryToGetDataByPath(TextMerge textMerge, DataPair[] data, string dataPath, out object value, bool convertDates = true)
        {
            
            bool foundTheValue = false;

            DataPair dpair = data.FirstOrDefault(o => string.Equals(o.Name, dataPath));
            if (dpair != null)
            {
                value = dpair.OutputValue;
                foundTheValue = true;
            }
            else if (DataUtilities.TryGetValue(data, dataPath, out value))
            {
                foundTheValue = true;
            }


            // A DateTime is shifted to the user's time zone. The returned flag does not change,
            // and only the value is replaced.
            if (convertDates)
            {
                if (value is DateTime || (value is DateTime? && ((DateTime?)value) != null))
                {
                    value = ToUserTime((DateTime)value);
                }
            }

            return foundTheValue;
        }

        /// <summary>
        /// Formats numbers with "N" in the root user culture. In an en-US culture, 1234.5 as a real
        /// type becomes "1,234.50" and 1234 as an integer type becomes "1,234". Any other value
        /// goes through Convert.ToString with the same culture. A null value throws at GetType,
        /// which the catch turns into false.
        /// </summary>
        internal static bool TryToGetTextElement(object value, out string valueText)
        {  
            valueText = null;
            try
            {
                if (value.GetType().IsNumeric())
                {
                    if (value.GetType().IsRealNumeric())
                    {
                        valueText = string.Format(UserContextHolder.GetRootUserContext().GetUserCulture(), "{0:N}", value);
                    }
                    else
                    {
                        // The culture is cloned because the clone is writable. Setting
                        // NumberDecimalDigits on it affects only this call, not the shared user
                        // culture.
                        System.Globalization.CultureInfo noDecimalCulture = (System.Globalization.CultureInfo)UserContextHolder.GetRootUserContext().GetUserCulture().Clone();
                        noDecimalCulture.NumberFormat.NumberDecimalDigits = 0;
                        valueText = string.Format(noDecimalCulture, "{0:N}", value);
                    }
                }
                else
                {
                    valueText = Convert.ToString(value, UserContextHolder.GetRootUserContext().GetUserCulture());
                }

                return (valueText != null);
            }
            catch (Exception e)
            {
                log.Warn("Could not get element", e);
                return false;
            }
        }

        /// <summary>
        /// When removeNode is true, every &lt;input&gt; becomes an empty span, even if no value is
        /// found. When it is false, only inputs that receive a value are renamed and emptied, and
        /// the others keep their name and content. convertDates is honoured only while the time
        /// zone setting is on.
        /// </summary>
        public static string GetRawMergedString(string rawInputString, IDictionary<string, object> rootObjects, bool convertDates = true, Dictionary<string, object> forcedValues = null, bool removeNode = true)
        {
            if (!TranslateDates() & convertDates)
            {
                convertDates = false;
            }

            if (string.IsNullOrEmpty(rawInputString))
            {
                return string.Empty;
            }

            rawInputString = StringUtils.RemoveInvalidXMLCharacters(rawInputString); // Remove the invalid characters first before loading up the XElement.
            XElement doc = XElement.Load(new StringReader(rawInputString.SetupXElementText()));
            List<XElement> documentsToRemove = new List<XElement>();

            foreach (XElement input in doc.Descendants("input"))
            {
                if (removeNode)
                {
                    input.Name = "span";
                }
                input.SetAttributeValue("merged", false);
                XAttribute nameAttribute = input.Attribute("name");
                if (nameAttribute != null)
                {
                    string name = nameAttribute.Value;
                    if (removeNode)
                    {
                        input.RemoveNodes();
                    }
                    object data = null;
                    // forcedValues take precedence over rootObjects. A value that is found but
                    // null counts as not found, so the placeholder keeps its name attribute and
                    // stays merged="false".
                    if (TryToGetDataByPath(rootObjects, name, out data, convertDates, forcedValues) && data != null)
                    {
                        if (!removeNode)
                        {
                            input.Name = "span"; //without this there is a problem, but if the node has already been removed
                                                 //there will be an error. 
                            input.RemoveNodes();
                        }
                        input.SetAttributeValue("merged", true);
                        // Only merged placeholders lose the name attribute, so an unmerged one
                        // still shows which field path it wanted.
                        nameAttribute.Remove();
                        string imageElement = null;
                        // Image values (byte arrays or FileData) turn the span into an img with a
                        // src. Every other value is formatted as text.
                        if (TryToGetImageElement(data, out imageElement))
                        {
                            input.Name = "img";
                            input.SetAttributeValue("src", imageElement);
                        }
                        else
                        {
                            string textElement = null;
                            if (TryToGetTextElement(data, out textElement))
                            {
                                // Invalid XML characters are stripped from the value too, because
                                // it may be parsed as XML again inside IsDocument and
                                // AddHtmlContent.
                                string htmlResult = StringUtils.RemoveInvalidXMLCharacters(textElement).SetupXElementText();
                                if (input.Parent != null && htmlResult.IsDocument())
                                {
                                    input.AddHtmlContent(htmlResult);
                                    documentsToRemove.Add(input);
                                }
                                else
                                {
                                    input.Add(htmlResult);
                                }
                            }
                        }
                    }

                }
            }

            foreach (XElement doccc in documentsToRemove)
            {
                doccc.Remove();
            }

            string tst =doc.ToString(SaveOptions.DisableFormatting);
            string resultString = tst.FinalizeXElementText();
            return resultString;
        }

        /// <summary>
        /// Lookup order is forced value, exact key, DataUtilities path, and then the dynamic
        /// variable tree. A forced value returns at once and so skips date conversion. The tree
        /// step rebuilds a DataPair array from the dictionary each time it is reached.
        /// </summary>
        internal static bool TryToGetDataByPath(IDictionary<string, object> data, string dataPath, out object value, bool convertDates = true, Dictionary<string, object> forcedValues = null)
        {
            if (forcedValues != null && forcedValues.TryGetValue(dataPath, out value))
            {
                return true;
            }

            bool foundTheValue = false;
            if (data.TryGetValue(dataPath, out value))
            {
                foundTheValue = true;
            }
            else if (DataUtilities.TryGetValue(data, dataPath, out value))
            {
                foundTheValue = true;
            }
            else if (DynamicVariableTreeFactory.TryGetValue(dataPath, ToDataPairArray(data), out value))
            {
                foundTheValue = true;
            }

            if (convertDates)
            {
                if (value is DateTime || (value is DateTime? && ((DateTime?)value) != null))
                {
                    value = ToUserTime((DateTime)value);
                }
            }

            return foundTheValue;
        }

        /// <summary>
        /// Only byte[] and FileData count as images; anything else returns false with imageSrc
        /// null, and the caller falls back to text.
        /// </summary>
        internal static bool TryToGetImageElement(object value, out string imageSrc)
        {
            imageSrc = null;

            byte[] bytes = value as byte[];
            if (bytes != null)
            {
                imageSrc = StringUtils.ConvertImageToDataURI(bytes);
                return true;
            }

            FileData fileData = value as FileData;
            if (fileData != null)
            {
                imageSrc = StringUtils.ConvertImageToDataURI(fileData.Contents);
                return true;
            }

            return false;

        }

        /// <summary>
        /// Splits the common named entities with "||" so ReplaceHtmlEntities leaves them alone.
        /// </summary>
        private static string CleanupStringForDataFields(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }
            return input.Replace("&nbsp;", "&nb||sp;")
                        .Replace("&amp;", "&a||mp;")
                        .Replace("&apos;", "&ap||os;")
                        .Replace("&quot;", "&qu||ot;")
                        .Replace("&lt;", "&l||t;")
                        .Replace("&gt;", "&g||t;");
        }

        /// <summary>
        /// Returns the non-empty name attributes of &lt;input&gt; elements. If the cleaned text
        /// will not parse, it returns an empty array instead of throwing. With disctinct set,
        /// repeated field names appear once.
        /// </summary>
        public static string[] GetDataFields(string rawInputString, bool disctinct = true)
        {
            if (string.IsNullOrEmpty(rawInputString))
            {
                return new string[0];
            }

            string replacedHTML = CleanupStringForDataFields(rawInputString);
            replacedHTML = StringUtils.ReplaceHtmlEntities(replacedHTML);

            using (TextReader reader = new StringReader(replacedHTML))
            {
                XElement doc = null;
                try
                {
                    doc = XElement.Load(reader);
                }
                catch
                {
                    // A bare <body/> holds no inputs, so unparsable text produces no field names.
                    doc = XElement.Parse("<body/>");
                }
                IEnumerable<string> dataFields = doc.Descendants("input").Select(xe => xe.Attribute("name")).Where(xa => xa != null && !string.IsNullOrEmpty(xa.Value)).Select(xa => xa.Value);

                if (disctinct)
                {
                    return dataFields.Distinct().ToArray();
                }
                else
                {
                    return dataFields.ToArray();
                }
            }
        }

        public static string RenameField(string rawInputString, string oldName, string newName)
        {
            if (string.IsNullOrEmpty(rawInputString))
            {
                return rawInputString;
            }
            string replacedHTML = rawInputString.SetupXElementText();
            replacedHTML = StringUtils.ReplaceHtmlEntities(replacedHTML);
            using (TextReader reader = new StringReader(replacedHTML))
            {
                XElement doc = null;
                try
                {
                    doc = XElement.Load(reader);
                }
                catch
                {
                    doc = XElement.Parse("<body/>");
                }
                // Matches the field named oldName and fields whose path starts with oldName followed
                // by ".", and replaces only the leading oldName. With oldName "A.B", "A.B.A.B" becomes "X.A.B".
                foreach (XElement xe in doc.Descendants("input").Where(xe => xe.Attribute("name") != null && xe.Attribute("name").Value != null && (xe.Attribute("name").Value == oldName || xe.Attribute("name").Value.StartsWith(oldName + "."))))
                {
                    // The rest of the path after the old prefix, including its leading dot, is
                    // kept: oldName "Order" and newName "Sale" turn "Order.Total" into "Sale" +
                    // ".Total".
                    xe.Attribute("name").Value = newName + xe.Attribute("name").Value.Substring(oldName.Length);
                }
                return doc.ToString(SaveOptions.DisableFormatting).FinalizeXElementText();
            }
        }

        /// <summary>
        /// Replaces each matching &lt;input&gt; with a &lt;span&gt; whose text is the field name.
        /// An input matches when its first attribute's value equals columnToBeRemoved, so the name
        /// has to be the first attribute on the input.
        /// </summary>
        public static string RemoveDataField(string rawInputString, string columnToBeRemoved)
        {
            if (string.IsNullOrEmpty(rawInputString))
            {
                return string.Empty;
            }

            List<XElement> elementsToRemove = new List<XElement>();


            XElement doc = XElement.Load(new StringReader(rawInputString.SetupXElementText()));

            elementsToRemove.AddRange(doc.Descendants("input").Where(s => s.FirstAttribute.Value == columnToBeRemoved));

            string replaceText = String.Format("<span>{0}</span>",
                                                columnToBeRemoved);

            foreach (XElement element in elementsToRemove)
            {
                element.ReplaceWith(XElement.Parse(replaceText));
            }


            return doc.ToString(SaveOptions.DisableFormatting).FinalizeXElementText();
        }

        /// <summary>
        /// Turns any exception from GetDataFields into false with an empty array, so callers can
        /// tell a parse failure apart from a template that has no fields.
        /// </summary>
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
        /// Reports true for null, for empty text, for text that does not parse or whose root is not
        /// html, and for html whose input, span, img, a and p elements hold only whitespace or
        /// zero-width spaces. Every result, including one produced by an error, is cached under the
        /// raw string.
        /// </summary>
        public static bool IsEmpty(string rawInputString)
        {
            if (string.IsNullOrEmpty(rawInputString))
            {
                return true;
            }
            try
            {

                object objectTrim = null;

                isEmpty.TryGetValue(rawInputString, out objectTrim);
                if (objectTrim != null)
                {
                    return (bool)objectTrim;
                }

                // Example: if the last reset was at 10:00, a cache miss at 10:06 replaces the
                // whole map and sets the stamp to 10:06. Entries added in between are lost with
                // it.
                if (mergeUpdateDate.AddMinutes(5) < DateUtilities.Now())
                {
                    isEmpty = new ConcurrentDictionary<string, object>();
                    mergeUpdateDate = DateUtilities.Now();
                }
                XElement doc = null;
                // &nbsp; is dropped before parsing because XML predefines only five entities. A
                // non-breaking space therefore never counts as content.
                using (TextReader reader = new StringReader(StringUtils.CleanupHtml(rawInputString.Replace("&nbsp;", ""))))
                {
                    doc = XElement.Load(reader);
                }

                if (doc == null || doc?.Name != "html")
                {
                    isEmpty[rawInputString] = true;
                    return true; // Not an html document; treat it as empty.
                }

                // Any <input> placeholder makes the template non-empty, whatever the text around
                // it.
                XElement inputExists = doc.Descendants().FirstOrDefault(e => e.Name == "input");
                if (inputExists != null)
                {
                    isEmpty[rawInputString] = false;
                    return false;
                }

                bool returnValue = string.IsNullOrEmpty(
                    string.Concat(doc.Descendants().Where(e => e.Name == "input" || e.Name == "span" || e.Name == "img" || e.Name == "a" || e.Name == "p")
                       .Select(e => e.Value)
                       .ToArray())
                       .Replace('\u200B', ' ').Trim().Trim());
                isEmpty[rawInputString] = returnValue;
                return returnValue;
            }
            catch (Exception e)
            {
                // A parse failure is cached as empty, so the same string is not parsed again until
                // the next reset.
                log.Warn(e, "Could not determine if element was empty");
                isEmpty[rawInputString] = true;
                return true;
            }
        }

        /// <summary>
        /// Only text that begins with "&lt;" after trimming is parsed. Ampersands are encoded first
        /// so bare "&amp;" does not fail the XML load, and a warning is logged only when the
        /// untrimmed text begins with "&lt;html".
        /// </summary>
        private static bool IsDocument(this string rawInputString)
        {
            if (string.IsNullOrWhiteSpace(rawInputString) || !rawInputString.Trim().StartsWith("<"))
            {
                return false;
            }
            try
            {
                XElement doc = XElement.Load(new StringReader(StringUtils.EncodeAmpersandInHtml(rawInputString.SetupXElementText())));
                return (doc.Name == "html");
            }
            catch (Exception ex)
            {
                if (rawInputString.StartsWith("<html"))
                {
                    log.Warn(ex, "Text is not recognized as HTML");
                }
                return false;
            }
        }

        /// <summary>
        /// Gives the dynamic variable tree lookup an array view of the dictionary, one pair per
        /// entry. A null dictionary yields an empty array.
        /// </summary>
        private static DataPair[] ToDataPairArray(this IDictionary<string, object> data)
        {
            if (data == null)
            {
                return new DataPair[0];
            }

            return data.Select(p => new DataPair() { Name = p.Key, OutputValue = p.Value }).ToArray();
        }

        /// <summary>
        /// Must be paired with FinalizeXElementText. "a&amp;nbsp;b" becomes
        /// "a&amp;lt;&amp;lt;nbsp&amp;gt;&amp;gt;b" and parses to the text
        /// "a&lt;&lt;nbsp&gt;&gt;b". The serializer writes it back escaped, and the finalize step
        /// then restores "a&amp;nbsp;b".
        /// </summary>
        private static string SetupXElementText(this string html)
        {
            return html.Replace("&nbsp;", "&lt;&lt;nbsp&gt;&gt;");
        }

        private static string FinalizeXElementText(this string html)
        {
            return html.Replace("&lt;&lt;nbsp&gt;&gt;", "&nbsp;");
        }



        /// <summary>
        /// Places the body's inner HTML after the placeholder's parent, not after the placeholder.
        /// It first tries to parse the HTML as one element, then wrapped in a span (for several
        /// top-level nodes or bare text), and finally adds it as a text node. Nothing is added when
        /// the parent is null or the body is blank.
        /// </summary>
        private static void AddHtmlContent(this XElement data, string htmlDocument)
        {
            string bodyInnerHtml = StringUtils.GetBodyInnerHtml(htmlDocument);

            if (data.Parent != null && !string.IsNullOrWhiteSpace(bodyInnerHtml))
            {
                try
                {
                    bodyInnerHtml = StringUtils.EncodeAmpersandInHtml(bodyInnerHtml);
                    XElement bodyElement = XElement.Parse(bodyInnerHtml, LoadOptions.PreserveWhitespace);
                    data.Parent.AddAfterSelf(bodyElement);
                }
                catch
                {
                    try
                    {
                        XElement wrappedBodyElement = XElement.Parse(string.Format("<span>{0}</span>", bodyInnerHtml), LoadOptions.PreserveWhitespace);
                        data.Parent.AddAfterSelf(wrappedBodyElement);
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex, "Error parsing HTML body as XML");
                        data.Parent.AddAfterSelf(bodyInnerHtml);
                    }
                }
            }
        }

        public static bool TryToMerge(string rawInputString, IDictionary<string, object> rootObjects, out string resultString, bool convertDates = true)
        {
            // Set before the merge so that on any exception the caller gets the template back
            // unchanged. forcedValues and removeNode keep their defaults.
            resultString = rawInputString;
            try
            {
                resultString = GetRawMergedString(rawInputString, rootObjects, convertDates);
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// For each distinct field path, it first checks the data descriptions. If none matches, it
        /// splits the path into category and item and looks for a variable with that name in the
        /// category; a path without a category is searched for in the root category. Missing paths
        /// are returned in the order GetDataFields lists them.
        /// </summary>
        public static string[] GetMissingFields(DataDescription[] inputs, string rawInputString, MergeDataType type)
        {
            List<string> fieldsMissing = new List<string>();
            string[] dataFields = GetDataFields(rawInputString);
            for (int i = 0; i < dataFields.Length; i++)
            {
                string path = dataFields[i];
                if (inputs.GetDataDescription(path, DataDescriptionType.Read ,true) == null)
                {
                    string itemName;
                    string categoryName;
                    if (TextMergeVariableTreeHelper.TryToGetCategoryAndField(path, out categoryName, out itemName))
                    {
                        if (!DynamicVariableTreeFactory.GetVariablesByCategoryPath(categoryName, inputs, type).Where(d => d.Name == itemName).Any())
                        {
                            fieldsMissing.Add(path);
                        }
                    }
                    else
                    {
                        DynamicTreeNode[] nonCategoryNodes = DynamicVariableTreeFactory.GetVariablesByCategoryPath(string.Empty, inputs, type);
                        // A null node list from the root category counts as "not found", so the
                        // path is reported as missing.
                        if (nonCategoryNodes == null || 
                            !nonCategoryNodes.Where(d => d.Name == path).Any())
                        {
                            fieldsMissing.Add(path);
                        }

                    }
                }
            }

            return fieldsMissing.ToArray();
        }
    }
}
