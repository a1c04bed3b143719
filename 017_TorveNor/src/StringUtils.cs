using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using HtmlAgilityPack;
using Microsoft.CodeAnalysis.CSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor 
{
    /// <summary>
    /// String helpers of the platform: names (display, variable, database field), HTML to text and
    /// back, CSV rows, JSON of data pairs and small formatting helpers.
    /// </summary>
    public static class StringUtils
    {
        private static readonly Regex HtmlTagRegex = new Regex(@"<\s*/?\s*[a-zA-Z][a-zA-Z0-9]*(\s[^<>]*)?/?\s*>", RegexOptions.Compiled);
        private static readonly Regex NamedEntityRegex = new Regex(@"&([a-zA-Z][a-zA-Z0-9]*);", RegexOptions.Compiled);
        private static readonly Regex LooseAmpersandRegex = new Regex(@"&(?!(?:[a-zA-Z][a-zA-Z0-9]*|#[0-9]+|#[xX][0-9a-fA-F]+);)", RegexOptions.Compiled);
        private static readonly Regex ScriptTagRegex = new Regex(@"<(\s*/?\s*script)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly string[] XmlEntities = { "amp", "lt", "gt", "quot", "apos" };
        private static readonly string[] BlockTags = { "p", "div", "li", "tr", "table", "ul", "ol", "h1", "h2", "h3", "h4", "h5", "h6", "blockquote", "pre", "hr", "dl", "dt", "dd", "section", "article", "header", "footer" };
        private static readonly string[] SkippedTags = { "script", "style", "head", "title", "#comment" };
        private static readonly string[] UnsafeTags = { "script", "style", "iframe", "frame", "frameset", "object", "embed", "applet", "base", "meta", "link" };

        #region Names

        /// <summary>
        /// Puts a space before each word of a camel case name: "MyVar" gives "My Var", "CurrentID"
        /// gives "Current ID" and "ServiceURLName" gives "Service URL Name". Text that already has
        /// its spaces is left as it is.
        /// </summary>
        public static string SplitCamelCaseString(this string value, bool capitalizeFirstLetter = false)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            string result = Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
            return capitalizeFirstLetter ? CapitalizeFirstLetter(result) : result;
        }

        /// <summary>
        /// Joins the words of a text into one word, each word starting with a capital: "true" gives
        /// "True" and "order line" gives "OrderLine".
        /// </summary>
        public static string JoinStringToCamelCase(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return string.Concat(value.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(word => CapitalizeFirstLetter(word)));
        }

        public static string CapitalizeFirstLetter(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return char.ToUpper(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// Capitalizes each space separated word.
        /// </summary>
        public static string CapitalizeString(string value)
        {
            return CapitalizeString(value, ' ', " ");
        }

        /// <summary>
        /// Splits the value at the separator, capitalizes each part and joins the parts again:
        /// CapitalizeString("account_id", '_', " ") gives "Account Id".
        /// </summary>
        public static string CapitalizeString(string value, char separator, string joiner)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return string.Join(joiner, value.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => CapitalizeFirstLetter(part)));
        }

        /// <summary>
        /// Database field (and table) name of a property or type name: "EntityFolderID" gives
        /// "entity_folder_id" and "ServiceURL" gives "service_url"; words split only where a lower
        /// case letter or digit meets an upper case one ("allowRESTAPICalls" gives
        /// "allow_restapicalls"), and the leading underscore of a field name is dropped
        /// ("_doNotIndexContent" gives "do_not_index_content").
        /// </summary>
        public static string GetDataBaseFieldNameFromPropertyName(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return propertyName;

            string name = Regex.Replace(propertyName.Trim().TrimStart('_'), @"[\s\-]+", "_");
            name = Regex.Replace(name, "([a-z0-9])([A-Z])", "$1_$2");
            name = Regex.Replace(name, "_{2,}", "_");
            return name.ToLowerInvariant();
        }

        /// <summary>
        /// Property name of a database column: "first_name" gives "FirstName". Characters that a
        /// property name cannot hold separate words, and a leading digit gets an underscore.
        /// </summary>
        public static string GetPropertyNameFromDataBaseFieldName(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                return fieldName;

            string name = string.Concat(Regex.Split(fieldName, @"[^\p{L}\p{Nd}]+")
                .Where(part => part.Length > 0)
                .Select(part => CapitalizeFirstLetter(part)));
            if (name.Length > 0 && char.IsDigit(name[0]))
                name = "_" + name;
            return name;
        }

        /// <summary>
        /// Keeps only letters, digits and underscores.
        /// </summary>
        public static string StripInvalidCharactersFromVariableName(this string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            StringBuilder result = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                if (char.IsLetterOrDigit(c) || c == '_')
                    result.Append(c);
            }
            return result.ToString();
        }

        /// <summary>
        /// Makes an identifier of the name: letters, digits and underscores are kept, other
        /// characters are dropped (or replaced by replacement when one is given), and a name that
        /// would start with a digit gets a leading underscore. A name left empty gives defaultName
        /// when one is given.
        /// </summary>
        public static string StripInvalidCharactersFromLanguageName(this string name, string replacement = null, string defaultName = null)
        {
            if (name == null)
                return defaultName;

            StringBuilder result = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                if (char.IsLetterOrDigit(c) || c == '_')
                    result.Append(c);
                else if (replacement != null)
                    result.Append(replacement);
            }

            if (result.Length == 0)
                return defaultName ?? string.Empty;
            if (char.IsDigit(result[0]))
                result.Insert(0, '_');
            return result.ToString();
        }

        /// <summary>
        /// True when the name cannot be used as a field of generated code: empty, not an identifier,
        /// or a C# keyword.
        /// </summary>
        public static bool IsInvalidFieldName(string name)
        {
            return ValidateName(name, "Field name") != null;
        }

        /// <summary>
        /// Returns why the name cannot be the name of a data type, or null when it can.
        /// </summary>
        public static string ValidateDataTypeName(string name)
        {
            return ValidateName(name, "Name");
        }

        /// <summary>
        /// Returns why the name cannot be a top level variable name, or null when it can.
        /// </summary>
        public static string ValidateTopLevelVariableName(string name)
        {
            return ValidateName(name, "Variable name");
        }

        private static string ValidateName(string name, string what)
        {
            if (string.IsNullOrEmpty(name))
                return what + " must not be empty";
            if (char.IsDigit(name[0]))
                return what + " must not start with a digit";
            if (StripInvalidCharactersFromVariableName(name) != name)
                return what + " may contain only letters, digits and underscores";
            if (SyntaxFacts.IsReservedKeyword(SyntaxFacts.GetKeywordKind(name)))
                return "'" + name + "' is a reserved word";
            return null;
        }

        /// <summary>
        /// Shortens the name to at most maxLength characters when it is longer: the first startLength
        /// characters and the last endLength characters are kept (endLength -1: as many as fit),
        /// joined by "..." when addEllipsis is set.
        /// </summary>
        public static string CreateShortVariableName(this string name, int maxLength, int startLength, int endLength = -1, bool addEllipsis = true)
        {
            if (name == null || name.Length <= maxLength)
                return name;

            string separator = addEllipsis ? "..." : string.Empty;
            int available = Math.Max(0, maxLength - separator.Length);
            startLength = Math.Min(Math.Max(0, startLength), available);
            if (endLength < 0 || startLength + endLength > available)
                endLength = available - startLength;

            return name.Substring(0, startLength) + separator + name.Substring(name.Length - endLength);
        }

        /// <summary>
        /// The base name when no existing name has it (or alwaysAddIndex is not set), else the base
        /// name with the first free index: "Flow1", "Flow2" ...
        /// </summary>
        public static string GetFreeIndexedName(string baseName, IEnumerable<string> existingNames, bool alwaysAddIndex = false)
        {
            HashSet<string> names = new HashSet<string>((existingNames ?? new string[0]).Where(n => n != null), StringComparer.OrdinalIgnoreCase);
            if (!alwaysAddIndex && !names.Contains(baseName))
                return baseName;

            int index = 1;
            while (names.Contains(baseName + index))
                index++;
            return baseName + index;
        }

        /// <summary>
        /// The name when no existing name has it, else the name with the first free number in
        /// brackets: "Form (2)", "Form (3)" ...
        /// </summary>
        public static string RenameIfBusy(string name, IEnumerable<string> existingNames)
        {
            HashSet<string> names = new HashSet<string>((existingNames ?? new string[0]).Where(n => n != null), StringComparer.OrdinalIgnoreCase);
            if (!names.Contains(name))
                return name;

            int index = 2;
            while (names.Contains(string.Format("{0} ({1})", name, index)))
                index++;
            return string.Format("{0} ({1})", name, index);
        }

        /// <summary>
        /// Label text of a data name: underscores become spaces and white space is collapsed.
        /// </summary>
        public static string FixLabelText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return Regex.Replace(text.Replace('_', ' '), @"\s+", " ").Trim();
        }

        /// <summary>
        /// Readable text of a name or path part: every run of characters other than letters and
        /// digits becomes one space.
        /// </summary>
        public static string CleanupString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return Regex.Replace(value, @"[^\p{L}\p{Nd}]+", " ").Trim();
        }

        /// <summary>
        /// Source code name of a type as C# writes it, with namespace, nested types and generic
        /// arguments: "System.Collections.Generic.List&lt;System.String&gt;".
        /// </summary>
        public static string GetCSharpTypeName(this Type type)
        {
            if (type.IsByRef)
                return GetCSharpTypeName(type.GetElementType());
            if (type.IsPointer)
                return GetCSharpTypeName(type.GetElementType()) + "*";
            if (type.IsArray)
                return GetCSharpTypeName(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            if (type.IsGenericParameter)
                return type.Name;
            if (type == typeof(void))
                return "void";

            Type[] arguments = type.IsGenericType ? type.GetGenericArguments() : Type.EmptyTypes;
            return GetCSharpTypeName(type.IsGenericType ? type.GetGenericTypeDefinition() : type, arguments);
        }

        private static string GetCSharpTypeName(Type definition, Type[] arguments)
        {
            string prefix;
            int firstOwnArgument = 0;
            if (definition.IsNested)
            {
                firstOwnArgument = definition.DeclaringType.GetGenericArguments().Length;
                prefix = GetCSharpTypeName(definition.DeclaringType, arguments) + ".";
            }
            else
            {
                prefix = string.IsNullOrEmpty(definition.Namespace) ? string.Empty : definition.Namespace + ".";
            }

            string name = definition.Name;
            int tick = name.IndexOf('`');
            if (tick >= 0)
                name = name.Substring(0, tick);

            int ownArguments = definition.GetGenericArguments().Length - firstOwnArgument;
            if (ownArguments > 0)
            {
                name += "<" + string.Join(", ", arguments.Skip(firstOwnArgument).Take(ownArguments).Select(a => GetCSharpTypeName(a))) + ">";
            }
            return prefix + name;
        }

        public static string GetEnumName(Enum value)
        {
            if (value == null)
                return null;

            return Enum.GetName(value.GetType(), value) ?? value.ToString();
        }

        #endregion

        #region Text

        public static string Truncate(string value, int maxLength)
        {
            if (value == null || value.Length <= maxLength)
                return value;

            return value.Substring(0, Math.Max(0, maxLength));
        }

        /// <summary>
        /// Removes one leading and one trailing occurrence of the character: TrimOne("\"a\"", '"')
        /// gives "a".
        /// </summary>
        public static string TrimOne(string value, char c)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            int start = value[0] == c ? 1 : 0;
            int end = value.Length > start && value[value.Length - 1] == c ? value.Length - 1 : value.Length;
            return value.Substring(start, end - start);
        }

        /// <summary>
        /// Replaces find at the start of the value by replace; a value that does not start with find
        /// is returned as it is.
        /// </summary>
        public static string ReplaceStart(string value, string find, string replace)
        {
            if (value == null || string.IsNullOrEmpty(find) || !value.StartsWith(find, StringComparison.Ordinal))
                return value;

            return replace + value.Substring(find.Length);
        }

        /// <summary>
        /// The first value that is neither null nor empty.
        /// </summary>
        public static string FindNonEmpty(params string[] values)
        {
            return values?.FirstOrDefault(v => !string.IsNullOrEmpty(v));
        }

        public static string[] MergeStringArrays(params string[][] arrays)
        {
            return (arrays ?? new string[0][]).Where(a => a != null).SelectMany(a => a).ToArray();
        }

        /// <summary>
        /// Number of lines that hold some text.
        /// </summary>
        public static int CountLines(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return 0;

            return text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Count(line => !string.IsNullOrWhiteSpace(line));
        }

        /// <summary>
        /// Reads "key=value" lines into a dictionary; lines without '=' are skipped.
        /// </summary>
        public static Dictionary<string, string> KeyValueStringToDictionary(string text)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text))
                return result;

            foreach (string line in text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = line.IndexOf('=');
                if (equals <= 0)
                    continue;
                result[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
            return result;
        }

        /// <summary>
        /// Reads the parameters of a URL query ("a=1&amp;b=2", with or without the leading '?').
        /// </summary>
        public static Dictionary<string, string> UriQueryToDictionary(this string query)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(query))
                return result;

            foreach (string part in query.TrimStart('?').Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = part.IndexOf('=');
                string key = equals < 0 ? part : part.Substring(0, equals);
                string value = equals < 0 ? string.Empty : part.Substring(equals + 1);
                result[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return result;
        }

        /// <summary>
        /// Matches text against a pattern where '*' stands for any characters and '?' for one,
        /// ignoring case.
        /// </summary>
        public static bool MatchWildcard(string pattern, string text)
        {
            if (pattern == null || text == null)
                return false;

            string regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(text, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        public static bool ValidateEmailAddress(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            return Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// One line subject: line breaks and tabs become spaces and repeated white space is collapsed.
        /// </summary>
        public static string CleanupEmailSubject(string subject)
        {
            if (string.IsNullOrEmpty(subject))
                return subject;

            return Regex.Replace(subject, @"[\s\u0000-\u001F]+", " ").Trim();
        }

        /// <summary>
        /// Byte count as text: "512 bytes", "1.5 KB", "3.25 MB" ...
        /// </summary>
        public static string GetSize(long bytes)
        {
            string[] units = { "KB", "MB", "GB", "TB" };
            if (Math.Abs(bytes) < 1024)
                return bytes + " bytes";

            double size = bytes;
            int unit = -1;
            while (Math.Abs(size) >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return size.ToString("0.##", CultureInfo.CurrentCulture) + " " + units[unit];
        }

        /// <summary>
        /// A real number with the given number of decimals (all of them when decimals is null), with
        /// digit grouping when useGroupSeparator is set.
        /// </summary>
        public static string FormatRealNumber(object realNumber, CultureInfo culture, int? decimals, bool? useGroupSeparator = null)
        {
            if (realNumber == null)
                return null;

            string integerPart = useGroupSeparator == true ? "#,##0" : "0";
            string format = decimals.HasValue
                ? integerPart + (decimals.Value > 0 ? "." + new string('0', decimals.Value) : string.Empty)
                : integerPart + ".############################";

            if (realNumber is double || realNumber is float)
                return Convert.ToDouble(realNumber, culture).ToString(format, culture);
            return Convert.ToDecimal(realNumber, culture).ToString(format, culture);
        }

        #endregion

        #region CSV

        /// <summary>
        /// Splits one CSV line at the separator. Fields may be quoted; a doubled quote inside a quoted
        /// field stands for one quote. An empty separator gives the whole line as one field.
        /// </summary>
        public static string[] ParseCSVRow(string line, string separator)
        {
            if (line == null)
                return new string[0];
            if (string.IsNullOrEmpty(separator))
                return new string[] { line };

            List<string> cells = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            int i = 0;
            while (i < line.Length)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (i + 1 < line.Length && line[i + 1] == '"')
                        {
                            cell.Append('"');
                            i += 2;
                            continue;
                        }
                        quoted = false;
                    }
                    else
                    {
                        cell.Append(c);
                    }
                    i++;
                }
                else if (c == '"' && cell.ToString().Trim().Length == 0)
                {
                    cell.Clear();
                    quoted = true;
                    i++;
                }
                else if (string.CompareOrdinal(line, i, separator, 0, separator.Length) == 0)
                {
                    cells.Add(cell.ToString());
                    cell.Clear();
                    i += separator.Length;
                }
                else
                {
                    cell.Append(c);
                    i++;
                }
            }
            cells.Add(cell.ToString());
            return cells.ToArray();
        }

        /// <summary>
        /// Quotes a CSV value that holds a quote, the separator or a line break, doubling its quotes.
        /// </summary>
        public static string EscapeCsvQuotesAndSeparators(string value, string separator)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            if (value.Contains("\"") || (!string.IsNullOrEmpty(separator) && value.Contains(separator)) || value.Contains("\n") || value.Contains("\r"))
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            return value;
        }

        #endregion

        #region JSON and values

        /// <summary>
        /// JSON object of the pairs, indented; with asHtml it is HTML encoded, with line breaks and
        /// indentation kept for display.
        /// </summary>
        public static string WriteToJSON(DataPair[] data, bool asHtml)
        {
            string json = DataPairsToReadableJSON(data);
            if (!asHtml)
                return json;

            StringBuilder html = new StringBuilder();
            foreach (string line in json.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                string trimmed = line.TrimStart(' ');
                if (html.Length > 0)
                    html.Append("<br/>");
                html.Append(string.Concat(Enumerable.Repeat("&nbsp;", line.Length - trimmed.Length)));
                html.Append(WebUtility.HtmlEncode(trimmed));
            }
            return html.ToString();
        }

        public static string DataPairsToReadableJSON(DataPair[] data)
        {
            return DataPairsToJObject(data).ToString(Newtonsoft.Json.Formatting.Indented);
        }

        public static string DataPairsToCompactJSON(DataPair[] data)
        {
            return DataPairsToJObject(data).ToString(Newtonsoft.Json.Formatting.None);
        }

        private static JObject DataPairsToJObject(DataPair[] data)
        {
            JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            JObject result = new JObject();
            foreach (DataPair pair in data ?? new DataPair[0])
            {
                if (pair == null || pair.Name == null)
                    continue;

                JToken value;
                try
                {
                    value = pair.OutputValue == null ? JValue.CreateNull() : JToken.FromObject(pair.OutputValue, serializer);
                }
                catch (Exception)
                {
                    // Values that cannot be serialized are written as their text.
                    value = new JValue(pair.OutputValue.ToString());
                }
                result[pair.Name] = value;
            }
            return result;
        }

        /// <summary>
        /// Writes a value for debugging: data pairs one per line as "name: value", anything else
        /// dumped with its members.
        /// </summary>
        public static void OutputValues(TextWriter writer, object value)
        {
            writer.WriteLine();
            DataPair[] pairs = value as DataPair[];
            if (pairs == null)
            {
                ObjectDumper.Write(value, 2, writer);
                return;
            }

            foreach (DataPair pair in pairs)
            {
                if (pair == null)
                    continue;
                writer.Write(pair.Name + ": ");
                ObjectDumper.Write(pair.OutputValue, 1, writer);
            }
        }

        #endregion

        #region HTML

        public static bool ContainsHtml(string text)
        {
            return !string.IsNullOrEmpty(text) && HtmlTagRegex.IsMatch(text);
        }

        /// <summary>
        /// Plain text of HTML.
        /// bracketURLNames: a link is written as its text followed by its address in square brackets.
        /// isMultiLine: line breaks inside the text are kept rather than read as spaces.
        /// convertHtmlTags: line breaks and block elements (paragraphs, list items, rows ...) start
        /// new lines; otherwise tags are only removed.
        /// allowLineBreaks: when not set the result is one line.
        /// Non-breaking spaces are kept (see NbspToSpace).
        /// </summary>
        public static string HtmlToAscii(this string html, bool bracketURLNames = false, bool isMultiLine = true, bool convertHtmlTags = true, bool allowLineBreaks = true)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);
            StringBuilder text = new StringBuilder();
            AppendAsciiText(document.DocumentNode, text, bracketURLNames, isMultiLine, convertHtmlTags);

            string result = Regex.Replace(text.ToString(), "[ \t]*\n[ \t]*", "\n");
            result = Regex.Replace(result, "\n{3,}", "\n\n").Trim('\n');
            if (!allowLineBreaks)
                result = Regex.Replace(result, "[ \t]*\n+[ \t]*", " ");
            return result.Replace("\n", Environment.NewLine);
        }

        private static void AppendAsciiText(HtmlNode node, StringBuilder text, bool bracketURLNames, bool isMultiLine, bool convertHtmlTags)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                string name = child.Name.ToLowerInvariant();
                if (child.NodeType == HtmlNodeType.Text)
                {
                    // Zero-width spaces (the editor's caret marks beside merged fields) are not text.
                    string value = HtmlEntity.DeEntitize(((HtmlTextNode) child).Text).Replace("\u200B", string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
                    value = isMultiLine ? Regex.Replace(value, "[ \t\f]+", " ") : Regex.Replace(value, @"[ \t\f\n]+", " ");
                    if (value.StartsWith(" ") && (text.Length == 0 || char.IsWhiteSpace(text[text.Length - 1])))
                        value = value.TrimStart(' ');
                    text.Append(value);
                }
                else if (child.NodeType == HtmlNodeType.Element && !SkippedTags.Contains(name))
                {
                    if (name == "br")
                    {
                        text.Append(convertHtmlTags ? "\n" : " ");
                        continue;
                    }

                    bool block = BlockTags.Contains(name);
                    if (block)
                        AppendSeparator(text, convertHtmlTags);
                    else if ((name == "td" || name == "th") && text.Length > 0 && !char.IsWhiteSpace(text[text.Length - 1]))
                        text.Append(' ');

                    int start = text.Length;
                    AppendAsciiText(child, text, bracketURLNames, isMultiLine, convertHtmlTags);

                    if (name == "a" && bracketURLNames)
                    {
                        string href = child.GetAttributeValue("href", null);
                        if (!string.IsNullOrWhiteSpace(href) && text.ToString(start, text.Length - start).Trim() != href.Trim())
                            text.Append(" [").Append(HtmlEntity.DeEntitize(href.Trim())).Append("]");
                    }
                    if (block)
                        AppendSeparator(text, convertHtmlTags);
                }
            }
        }

        private static void AppendSeparator(StringBuilder text, bool newLine)
        {
            if (text.Length == 0)
                return;
            char last = text[text.Length - 1];
            if (newLine && last != '\n')
                text.Append('\n');
            else if (!newLine && !char.IsWhiteSpace(last))
                text.Append(' ');
        }

        /// <summary>
        /// Plain text of HTML (see HtmlToAscii), trimmed when trim is set.
        /// </summary>
        public static string GetAsciiText(string html, bool bracketURLNames, bool isMultiLine, bool trim = false)
        {
            string text = HtmlToAscii(html, bracketURLNames, isMultiLine);
            return trim && text != null ? text.Trim() : text;
        }

        /// <summary>
        /// Text that may hold HTML (rich text fields): HTML is turned into its plain text, other text
        /// is returned as it is.
        /// </summary>
        public static string ConvertCustomHtmlToAscii(string value)
        {
            if (string.IsNullOrEmpty(value) || (!ContainsHtml(value) && !NamedEntityRegex.IsMatch(value) && !value.Contains("&#")))
                return value;

            return HtmlToAscii(value);
        }

        /// <summary>
        /// HTML of plain text: the text is encoded and line breaks become &lt;br/&gt;.
        /// </summary>
        public static string AsciiToHtml(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return WebUtility.HtmlEncode(text).Replace("\r\n", "<br/>").Replace("\n", "<br/>").Replace("\r", "<br/>");
        }

        public static string NbspToSpace(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return text.Replace("&nbsp;", " ").Replace('\u00A0', ' ');
        }

        /// <summary>
        /// The HTML as one paragraph of a whole HTML document (html and body), as mail bodies take it.
        /// </summary>
        public static string WrapInHtmlParagraph(string html)
        {
            return "<html><body><p>" + html + "</p></body></html>";
        }

        /// <summary>
        /// True when the HTML shows nothing: no text other than white space and no image, input,
        /// table or embedded frame.
        /// </summary>
        public static bool IsHTMLEmpty(string html)
        {
            if (string.IsNullOrWhiteSpace(html))
                return true;

            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);
            if (document.DocumentNode.Descendants().Any(n => n.NodeType == HtmlNodeType.Element
                && (n.Name == "img" || n.Name == "input" || n.Name == "table" || n.Name == "iframe" || n.Name == "object" || n.Name == "video")))
                return false;

            return string.IsNullOrWhiteSpace(NbspToSpace(HtmlToAscii(html)));
        }

        /// <summary>
        /// Inner HTML of the body element; HTML without a body element is returned as it is.
        /// </summary>
        public static string GetBodyInnerHtml(this string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);
            HtmlNode body = document.DocumentNode.SelectSingleNode("//body");
            return body != null ? body.InnerHtml : html;
        }

        /// <summary>
        /// Inner HTML of the first paragraph; without one, the inner HTML of the body.
        /// </summary>
        public static string GetParagraphInnerHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);
            HtmlNode paragraph = document.DocumentNode.SelectSingleNode("//p");
            return paragraph != null ? paragraph.InnerHtml : GetBodyInnerHtml(html);
        }

        /// <summary>
        /// Makes HTML well formed XML (XHTML): tags are closed and nested properly, empty elements
        /// are written as &lt;br /&gt;, comments and the doctype are dropped, and entities that XML
        /// does not know are written as character references.
        /// </summary>
        public static string CleanupHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            HtmlDocument document = new HtmlDocument();
            document.OptionFixNestedTags = true;
            document.OptionAutoCloseOnEnd = true;
            document.OptionWriteEmptyNodes = true;
            document.LoadHtml(html);
            foreach (HtmlNode comment in document.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Comment).ToList())
                comment.Remove();
            foreach (HtmlNode element in document.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element))
            {
                foreach (HtmlAttribute attribute in element.Attributes)
                    attribute.QuoteType = AttributeValueQuote.DoubleQuote;
            }

            return EncodeAmpersandInHtml(ReplaceHtmlEntities(document.DocumentNode.OuterHtml));
        }

        /// <summary>
        /// Writes the named HTML entities that XML does not know (&amp;copy; ...) as character
        /// references, so the text loads as XML. Unknown names are escaped.
        /// </summary>
        public static string ReplaceHtmlEntities(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            return NamedEntityRegex.Replace(html, match =>
            {
                if (XmlEntities.Contains(match.Groups[1].Value))
                    return match.Value;

                string decoded = WebUtility.HtmlDecode(match.Value);
                if (decoded == match.Value)
                    return "&amp;" + match.Value.Substring(1);
                return string.Concat(Enumerable.Range(0, decoded.Length)
                    .Where(i => !char.IsLowSurrogate(decoded[i]))
                    .Select(i => "&#" + char.ConvertToUtf32(decoded, i) + ";"));
            });
        }

        /// <summary>
        /// Escapes every '&amp;' that does not start an entity or character reference.
        /// </summary>
        public static string EncodeAmpersandInHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            return LooseAmpersandRegex.Replace(html, "&amp;");
        }

        /// <summary>
        /// Encodes the opening bracket of script tags so the text shows them instead of running them.
        /// </summary>
        public static string EncodeScriptTags(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return ScriptTagRegex.Replace(text, "&lt;$1");
        }

        /// <summary>
        /// Removes what can run code from HTML: script, style, frame, object and similar elements,
        /// event handler attributes and script addresses. Text without tags is returned as it is.
        /// </summary>
        public static string SanitizeHtml(string html)
        {
            if (string.IsNullOrEmpty(html) || !ContainsHtml(html))
                return html;

            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);
            foreach (HtmlNode node in document.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element && UnsafeTags.Contains(n.Name.ToLowerInvariant())).ToList())
                node.Remove();
            foreach (HtmlNode node in document.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element).ToList())
            {
                foreach (HtmlAttribute attribute in node.Attributes.ToList())
                {
                    string value = Regex.Replace(HtmlEntity.DeEntitize(attribute.Value ?? string.Empty), @"[\s\u0000-\u001F]+", string.Empty);
                    if (attribute.Name.StartsWith("on", StringComparison.OrdinalIgnoreCase)
                        || value.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)
                        || value.StartsWith("vbscript:", StringComparison.OrdinalIgnoreCase)
                        || value.StartsWith("data:text/html", StringComparison.OrdinalIgnoreCase))
                        attribute.Remove();
                }
            }
            return document.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// Removes the characters that XML 1.0 does not allow.
        /// </summary>
        public static string RemoveInvalidXMLCharacters(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (char.IsHighSurrogate(c) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
                {
                    result.Append(c).Append(text[i + 1]);
                    i++;
                }
                else if (XmlConvert.IsXmlChar(c))
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Data URI of an image ("data:image/png;base64,..."), its type read from its first bytes.
        /// </summary>
        public static string ConvertImageToDataURI(byte[] image)
        {
            if (image == null || image.Length == 0)
                return string.Empty;

            return "data:" + GetImageMimeType(image) + ";base64," + Convert.ToBase64String(image);
        }

        private static string GetImageMimeType(byte[] image)
        {
            if (image.Length >= 8 && image[0] == 0x89 && image[1] == 0x50 && image[2] == 0x4E && image[3] == 0x47)
                return "image/png";
            if (image.Length >= 3 && image[0] == 0xFF && image[1] == 0xD8 && image[2] == 0xFF)
                return "image/jpeg";
            if (image.Length >= 6 && image[0] == 'G' && image[1] == 'I' && image[2] == 'F' && image[3] == '8')
                return "image/gif";
            if (image.Length >= 2 && image[0] == 'B' && image[1] == 'M')
                return "image/bmp";
            if (image.Length >= 12 && image[0] == 'R' && image[1] == 'I' && image[2] == 'F' && image[3] == 'F' && image[8] == 'W' && image[9] == 'E' && image[10] == 'B' && image[11] == 'P')
                return "image/webp";
            if (image.Length >= 4 && ((image[0] == 0x49 && image[1] == 0x49 && image[2] == 0x2A) || (image[0] == 0x4D && image[1] == 0x4D && image[3] == 0x2A)))
                return "image/tiff";
            if (image.Length >= 4 && image[0] == 0 && image[1] == 0 && image[2] == 1 && image[3] == 0)
                return "image/x-icon";

            string start = Encoding.UTF8.GetString(image, 0, Math.Min(image.Length, 512)).TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            if (start.StartsWith("<svg", StringComparison.OrdinalIgnoreCase) || (start.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase) && start.IndexOf("<svg", StringComparison.OrdinalIgnoreCase) >= 0))
                return "image/svg+xml";
            return "application/octet-stream";
        }

        #endregion
    }
}
