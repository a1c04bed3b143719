/*
 * Turns a UTF-8 CSV byte array into a one-sheet Aspose.Cells workbook. SplitLines first breaks the
 * text into records and keeps line breaks that fall inside quotes. GetExcelFile then runs a
 * separator-specific regex over each record to pull out field values, and writes them to the sheet
 * row that matches the record's own index. IsNumeric and GetNumericFromText are used only when
 * number parsing is requested.
 */
using Aspose.Cells;
using TorveNor.Design.Flow.CoreSteps.CSV;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TorveNor.Design.Flow.CoreSteps.Data.Import
{
    public static class CSVParser
    {
        private const Char QUOTE = '"';
        private const Char CR = '\r';
        private const Char LF = '\n';
        /// <summary>
        /// {0} receives the regex-escaped separator and {1} the quote. The lookbehind anchors each
        /// match at line start or just after a separator, and the value group captures either a
        /// quoted field without its outer quotes or an unquoted run up to the next separator.
        /// </summary>
        private const string REGEX_TEMPLATE = @"(?<={0}|^)((?:{1}{1}(?<value>){1}{1})|(?:{1})(?<value>(?:[^{1}]|{1}{1})*)(?:{1})|(?<value>[^{0}]*))";

        /// <summary>
        /// Reads one character at a time and tracks whether it is inside quotes, so CR, LF and CRLF
        /// end a record only outside quotes. Quote characters stay in the output for the regex to
        /// remove later. Example: x,"1\n2",y\nz gives two records, x,"1\n2",y and z. A blank line
        /// yields an empty string, but a trailing break adds no empty record. With ignoreQuotes,
        /// every line break ends a record.
        /// </summary>
        internal static string[] SplitLines(string content, char quote, bool ignoreQuotes = false)
        {
            var buffer = new List<string>();
            using (var reader = new StringReader(content))
            {
                bool quoted = false;
                var sb = new StringBuilder();
                int cR;
                while ((cR = reader.Read()) != -1)
                {
                    Char c = (Char)cR;
                    if (!ignoreQuotes && c == quote)
                    {
                        sb.Append(c);
                        if (!quoted)
                        {
                            quoted = !quoted;
                        }
                        else
                        {
                            // Inside quotes, a quote followed by another quote is an escaped
                            // quote: both are appended and the state stays quoted. Any other
                            // following character closes the quoted section.
                            int cNext = reader.Peek();
                            if (cNext == -1)
                            {
                                quoted = false; // line has ended with a quoted string
                            }
                            else
                            {
                                c = (Char)cNext;
                                if (c == quote)
                                {
                                    c = (Char)reader.Read();
                                    sb.Append(c);
                                }
                                else
                                {
                                    quoted = false;
                                }
                            }
                        }
                    }
                    else if (c == CR || c == LF)
                    {
                        if (!quoted)
                        {
                            if (c == CR)
                            {
                                // Consumes the LF of a CRLF pair so that it does not produce an
                                // extra empty record.
                                int cNext = reader.Peek();
                                if (cNext != -1)
                                {
                                    if ((UInt16)cNext == LF)
                                    {
                                        reader.Read();
                                    }
                                }
                            }

                            var line = sb.ToString();
                            buffer.Add(line);
                            sb.Clear();
                        }
                        else
                        {
                            sb.Append(c);
                        }
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }

                // if there is content left in the buffer after the last line break
                // then add this to the end of the array
                var lastentry = sb.ToString();
                if (!string.IsNullOrEmpty(lastentry))
                {
                    buffer.Add(lastentry);
                }

                return buffer.ToArray();
            }
        }

        /// <summary>
        /// startRow is 1-based. With startRow 3, rows 0 and 1 get the marker SKIPPED in the first
        /// column, and parsing starts at record index 2. Skipped blank records leave empty rows
        /// rather than shifting later rows up.
        /// </summary>
        public static Workbook GetExcelFile(byte[] fileContents, CSVSeparator separator, int startRow, bool tryToParseNumbers = false, bool ignoreQuotes = false)
        {
            // Stripping the BOM character keeps it out of the first cell.
            string[] text = SplitLines(System.Text.Encoding.UTF8.GetString(fileContents).TrimStart('\uFEFF'), QUOTE, ignoreQuotes);

            string separatorString = ",";

            switch (separator)
            {
                case CSVSeparator.Comma:
                    separatorString = ",";
                    break;
                // Dot and vertical bar are escaped because they are regex metacharacters, and the
                // string goes into both the lookbehind and a negated character class.
                case CSVSeparator.Dot:
                    separatorString = @"\.";
                    break;
                case CSVSeparator.VerticalBar:
                    separatorString = @"\|";
                    break;
                case CSVSeparator.Tab:
                    separatorString = "\t";
                    break;
                case CSVSeparator.Semicolon:
                    separatorString = ";";
                    break;
                case CSVSeparator.Tilde:
                    separatorString = "~";
                    break;
                default:
                    throw new LoggedException("Unknow CSV separator specified");
            }

            string REGEX = string.Format(REGEX_TEMPLATE, separatorString, QUOTE);

            Workbook workbook = new Workbook();
            workbook.Worksheets.Clear();
            workbook.Worksheets.Add("CSV");

            Worksheet sheet = workbook.Worksheets[0];

            for (int r = 0; r < startRow - 1; r++)
            {
                sheet.Cells[r, 0].Value = "SKIPPED";
            }

            Regex regex = new Regex(REGEX, RegexOptions.Compiled);

            for (int rowIndex = startRow - 1; rowIndex < text.Length; rowIndex++)
            {
                string line = text[rowIndex];

                if (string.IsNullOrEmpty(line)) continue;

                // Each match becomes one cell, with doubled quotes collapsed to one. Example: a,"b
                // ""c""", gives a, b "c" and an empty value for the field after the final
                // separator.
                IEnumerable<String> matches = regex.Matches(line).Cast<Match>().Select(m => m.Groups["value"].Value.Replace("\"\"", "\""));

                int columnIndex = 0;

                foreach (string match in matches)
                {
                    if (tryToParseNumbers)
                    {
                        // The parse uses NumberStyles.Any with invariant culture, so thousand
                        // separators are accepted: 1,234.5 becomes the double 1234.5. Text that
                        // does not parse is stored as a string.
                        if (IsNumeric(match))
                        {
                            sheet.Cells[rowIndex, columnIndex].Value = GetNumericFromText(match);
                        }
                        else
                        {
                            sheet.Cells[rowIndex, columnIndex].Value = match ?? string.Empty;
                        }
                    }
                    else
                    {
                        sheet.Cells[rowIndex, columnIndex].Value = match ?? string.Empty;
                    }

                    columnIndex++;
                }
            }

            return workbook;
        }

        static object GetNumericFromText(string expression)
        {
            if (expression == null)
                return false;

            double retNum;

            bool isNum = Double.TryParse(
                                    Convert.ToString(expression, CultureInfo.InvariantCulture),
                                    System.Globalization.NumberStyles.Any,
                                    NumberFormatInfo.InvariantInfo,
                                    out retNum);
            return isNum ? (object)retNum : expression;
        }

        /// <summary>
        /// Performs the same parse as GetNumericFromText but only reports whether it succeeds.
        /// </summary>
        static bool IsNumeric(object expression)
        {
            if (expression == null)
                return false;

            double retNum;

            bool isNum = Double.TryParse(
                                    Convert.ToString(expression, CultureInfo.InvariantCulture),
                                    System.Globalization.NumberStyles.Any,
                                    NumberFormatInfo.InvariantInfo,
                                    out retNum);
            return isNum;
        }

    }
}
