using Aspose.Words;
using Aspose.Words.Replacing;
using System;
using System.Collections.Generic;
using System.IO;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Utilities.AsposeHelpers;
using System.Linq;
using NVelocity;
using System.ComponentModel;
using TorveNor.Design.Flow.Mapping;
using System.Text.RegularExpressions;
using TorveNor.Design.Flow.CoreSteps.Word;

namespace TorveNor.Utilities.Data
{
    public static class WordUtility
    {
        private static Log log = new Log(typeof(WordUtility));

        //Creates a single document object, combining all of the files
        public static byte[] CombineDocuments(FileData documentFileToAppendTo, FileData[] documentsBeingAdded, bool removePageBreaks = false)
        {
            //Sets the License for Aspose.Words
            DocumentManagementMethods.SetLicenseWords();

            // The first document is the target; every document in the array is appended to it in
            // array order.
            Document doc1 = new Document(new MemoryStream(documentFileToAppendTo.Contents));

            foreach (FileData fileData in documentsBeingAdded)
            {
                Document doc2 = new Document(new MemoryStream(fileData.Contents));

                // With page breaks removed, the first section's content is merged into the
                // target's last section, so no section break separates the two documents.
                if (removePageBreaks && doc2.FirstSection != null)
                {
                    doc1.LastSection.AppendContent(doc2.FirstSection);

                    // Starts at 1 because section 0 was already merged above; the remaining
                    // sections are imported so their nodes belong to the target document before
                    // appending.
                    for (int i = 1; i < doc2.Sections.Count; i++)
                    {
                        Section sectionSplit = (Section)doc1.ImportNode(doc2.Sections[i], true);
                        doc1.AppendChild(sectionSplit);
                    }
                }
                else
                {
                    // Also used when the added document has no first section, because an empty
                    // FirstSection cannot be merged.
                    doc1.AppendDocument(doc2, ImportFormatMode.KeepSourceFormatting);
                }
            }

            using (MemoryStream outputStream = new MemoryStream())
            {
                doc1.Save(outputStream, SaveFormat.Docx);
                return outputStream.ToArray();
            }
        }

        //Static method to read the number of sections in a word document
        public static int CountSectionsInWordDocument(FileData file)
        {
            //Sanity check - Provided file cannot be null
            if (file == null)
                throw new System.Exception("File cannot be null.");

            //Sets the License for Aspose.Words
            DocumentManagementMethods.SetLicenseWords();

            Document doc = new Document(new MemoryStream(file.Contents));

            return doc.Sections.Count;
        }

        public static int CountPagesInWordDocument(FileData file)
        {
            //Sanity check - Provided file cannot be null
            if (file == null)
                throw new System.Exception("File cannot be null.");

            return CountPagesInWordDocument(file.Contents);
        }

        public static int CountPagesInWordDocument(byte[] fileContents)
        {
            //Sanity check - Provided file cannot be null
            if (fileContents == null)
                throw new System.Exception("File cannot be null.");

            //Sets the License for Aspose.Words
            DocumentManagementMethods.SetLicenseWords();

            // PageCount makes Aspose.Words lay out the whole document, so this costs more than
            // counting sections.
            return new Document(new MemoryStream(fileContents)).PageCount;
        }

        /*
        Method to add Headers / Footers to the provided word document
        ExistingHeaderFooterHandling -> Controls whether the existing headers and/or footers are kept or cleared before the new ones are inserted
        AppendHeaderFooterType -> Whether the new content is inserted at the beginning or the end of a kept header/footer
        bool -> Has different first, even / odd. If the different first flag is set to false, none of the sections will have different first on, and first page will be ignored
        (int,HeaderFooterType,string)[] -> Array of tuples. First value is which section the header is to be applied to. Second value is what the type of header/footer that is to be created. Third value is the merged string html that is to be inserted as the header\footer.
        */
        public static byte[] AddHeaderFooterToWordDoc(FileData file, ExistingHeaderFooterHandling clearExisting, AppendHeaderFooterType appendType, bool hasDifferentFirstPage, bool hasDifferentEvenOdd, (int, HeaderFooterType, string)[] headerFooterDictionary, IDictionary<string, object> flowData)
        {
            //Sanity check - Provided file cannot be null
            if (file == null)
                throw new System.Exception("File cannot be null.");

            // An empty array is allowed and leaves the content unchanged apart from the clearing
            // and page setup flags.
            if (headerFooterDictionary == null)
                throw new System.Exception("Error with Word Header/Footer Data Dictionary.");

            //Sets the License for Aspose.Words
            DocumentManagementMethods.SetLicenseWords();

            Document doc = new Document(new MemoryStream(file.Contents));
            DocumentBuilder builder = new DocumentBuilder(doc);

            // Clearing runs before any insertion so that new content is never removed together
            // with the old.
            ClearHeadersFooters(doc, builder, clearExisting);

            builder.MoveToSection(0); //Needed for OddAndEvenHeaderFooter to work properly.

            //logic here to set the first section to have different headers
            if (hasDifferentEvenOdd)
                builder.CurrentSection.PageSetup.OddAndEvenPagesHeaderFooter = true;
            else builder.CurrentSection.PageSetup.OddAndEvenPagesHeaderFooter = false;

            //Logic here to bypass the First Header Page if all of the Section Definitions do not have different first to true
            if (!hasDifferentFirstPage)
            {
                // Every section is reset here; a later first-page entry switches the flag back on
                // only for its own section.
                foreach (Section section in doc.Sections)
                {
                    section.PageSetup.DifferentFirstPageHeaderFooter = false;
                }
            }

            //Adds the headers and footers.
            foreach ((int SectionIndex, HeaderFooterType HeaderFooterType, string HeaderFooterHtml) headerFooterParams in headerFooterDictionary)
            {
                // SectionIndex is zero-based and has to refer to a section that exists in the
                // document.
                builder.MoveToSection(headerFooterParams.SectionIndex);

                //Header/Footer is first page (has different first has to be true)
                if (headerFooterParams.HeaderFooterType == HeaderFooterType.HeaderFirst || headerFooterParams.HeaderFooterType == HeaderFooterType.FooterFirst)
                {
                    // A first-page header or footer is only shown when its section has different
                    // first page turned on, so inserting one turns the flag on.
                    builder.CurrentSection.PageSetup.DifferentFirstPageHeaderFooter = true;
                }

                //Replaces any Aspose Fields found in the string html
                string html = MergeAsposeFields(headerFooterParams.HeaderFooterHtml, flowData);

                //Figure out if we need to append to the beginning or end of the empty header/footer - Check method for more details
                builder.MoveToHeaderFooter(headerFooterParams.HeaderFooterType);

                // With no move, the builder stays at the start of the header/footer and the HTML
                // is inserted before any kept content.
                if (MoveToEndOfHeaderFooter(headerFooterParams.HeaderFooterType, appendType, clearExisting))
                    builder.MoveTo(builder.CurrentStory.LastParagraph);

                builder.InsertHtml(html);
            }

            using (MemoryStream outputStream = new MemoryStream())
            {
                doc.Save(outputStream, SaveFormat.Docx);
                return outputStream.ToArray();
            }
        }

        //Static method to determine if the header /footer appends to the end because we cleared all the headers/footers
        private static bool MoveToEndOfHeaderFooter(HeaderFooterType type, AppendHeaderFooterType appendType, ExistingHeaderFooterHandling existingHandler)
        {
            // AppendBeginning always inserts at the start, whatever the clearing mode.
            if (appendType == AppendHeaderFooterType.AppendEnd)
            {
                bool isHeader = IsHeaderType(type);

                switch (existingHandler)
                {
                    // Nothing was cleared, so appending goes after the existing content.
                    case ExistingHeaderFooterHandling.None:
                        return true;
                    // Everything was cleared, so the start and the end are the same position.
                    case ExistingHeaderFooterHandling.ClearAll:
                        return false;
                    // Only footers were cleared, so only a header still has content to append
                    // after; the ClearHeaders case mirrors this.
                    case ExistingHeaderFooterHandling.ClearFooters:
                        return isHeader;
                    case ExistingHeaderFooterHandling.ClearHeaders:
                        return !isHeader;
                }
            }

            return false;
        }

        //Static method to check the type of the header/footer and return if it is a header or not
        private static bool IsHeaderType(HeaderFooterType type)
        {
            // Any footer type, and any value not listed, counts as a footer.
            switch (type)
            {
                case HeaderFooterType.HeaderFirst:
                case HeaderFooterType.HeaderPrimary:
                case HeaderFooterType.HeaderEven:
                    return true;
            }
            return false;
        }

        //Aspose.Words HTML field constants
        private static class AsposeHtmlFieldConstants
        {
            //Key for in the Dictionary to replace a Page Number field
            public const string PAGE_NUMBER_KEY = "PageNumber";
            //HTML string to store the Page Number field
            public const string PAGE_NUMBER_HTML = "<span style=\"-aw-field-start:true\"></span><span style=\"-aw-field-code:' PAGE  '\"></span><span style=\"-aw-field-separator:true\"></span><span>1</span><span style=\"-aw-field-end:true\"></span>";

            //Key for in the Dictionary to replace a Total Page Number field
            public const string TOTAL_PAGES_KEY = "TotalNumberOfPages";
            //HTML string to store the NumPages field
            public const string TOTAL_PAGES_HTML = "<span style=\"-aw-field-start:true\"></span><span style=\"-aw-field-code:' NUMPAGES  '\"></span><span style=\"-aw-field-separator:true\"></span><span>1</span><span style=\"-aw-field-end:true\"></span>";

            //Key for in the Dictionary to replace a Section Number field
            public const string SECTION_NUMBER_KEY = "SectionNumber";
            //HTML string to store the Section field
            public const string SECTION_NUMBER_HTML = "<span style=\"-aw-field-start:true\"></span><span style=\"-aw-field-code:' SECTION  '\"></span><span style=\"-aw-field-separator:true\"></span><span>1</span><span style=\"-aw-field-end:true\"></span>";

            //Key for in the Dictionary to replace a Total Pages in Section field
            public const string TOTAL_SECTION_PAGES_KEY = "TotalPagesInSection";
            //HTML string to store the SectionPages field
            public const string TOTAL_SECTION_PAGES_HTML = "<span style=\"-aw-field-start:true\"></span><span style=\"-aw-field-code:' SECTIONPAGES  '\"></span><span style=\"-aw-field-separator:true\"></span><span>1</span><span style=\"-aw-field-end:true\"></span>";
        }

        /// <summary>
        /// Built lazily on first use. Two threads racing here would each build an equal array, so
        /// the result does not depend on which one wins.
        /// </summary>
        private static (string, string)[] asposeHtmlFieldConstantsDictionary;

        //Static method to return the Aspose Fields that are recognized when inserting headers/footers
        private static (string, string)[] GetAsposeHtmlFieldsTuple()
        {
            if (asposeHtmlFieldConstantsDictionary == null)
            {
                asposeHtmlFieldConstantsDictionary = new[]
                {
                    (AsposeHtmlFieldConstants.PAGE_NUMBER_KEY, AsposeHtmlFieldConstants.PAGE_NUMBER_HTML),
                    (AsposeHtmlFieldConstants.TOTAL_PAGES_KEY, AsposeHtmlFieldConstants.TOTAL_PAGES_HTML),
                    (AsposeHtmlFieldConstants.SECTION_NUMBER_KEY, AsposeHtmlFieldConstants.SECTION_NUMBER_HTML),
                    (AsposeHtmlFieldConstants.TOTAL_SECTION_PAGES_KEY, AsposeHtmlFieldConstants.TOTAL_SECTION_PAGES_HTML)
                };
            }

            return asposeHtmlFieldConstantsDictionary;
        }

        internal static string MergeAsposeFields(string html, IDictionary<string, object> flowData)
        {
            //Combines the dictionary that contains the Aspose fields into one dictionary to be used to merge text and fields
            var dictionary = GetAsposeHtmlReplacementDictionary().Union(flowData).ToDictionary(entryKey => entryKey.Key, entryValue => entryValue.Value);

            try
            {
                // If the merge throws, the unmerged HTML goes on to entity replacement and
                // insertion instead of failing the header/footer.
                html = MergeDataUtility.GetRawMergedString(html, dictionary, true, null, true);
            }
            catch (Exception)
            {
                //fail silently if we dont have velocity data to merge or anything else goes wrong
            }

            html = StringUtils.ReplaceHtmlEntities(html);

            return html;
        }

        //Returns a dictionary of the Aspose Fields that are recognized when inserting headers/footers
        internal static Dictionary<string, object> GetAsposeHtmlReplacementDictionary()
        {
            // Maps each field name to its field HTML. For example, a PageNumber reference in the
            // template merges into a PAGE field whose placeholder result is 1.
            return GetAsposeHtmlFieldsTuple().ToDictionary(entry => entry.Item1, entry => (object)entry.Item2);
        }

        public static DataDescription[] GetAsposeFieldsMergeData()
        {
            // Exposes the field names as string merge fields, so they can be offered with the
            // other mappable data.
            return GetAsposeHtmlFieldsTuple().Select(asposeField => new DataDescription() { Type = new QuameVex(typeof(string)), Name = asposeField.Item1 }).ToArray();
        }

        //Static method to remove the headers and/or footers in a document
        public static byte[] RemoveHeadersFooters(FileData file, ExistingHeaderFooterHandling handling)
        {
            //Sanity check - Provided file cannot be null
            if (file == null)
                throw new System.Exception("File cannot be null.");

            //Sets the License for Aspose.Words
            DocumentManagementMethods.SetLicenseWords();

            Document doc = new Document(new MemoryStream(file.Contents));
            DocumentBuilder builder = new DocumentBuilder(doc);

            ClearHeadersFooters(doc, builder, handling);

            //Return so that we can save the Word document and return it
            using (MemoryStream outputStream = new MemoryStream())
            {
                doc.Save(outputStream, SaveFormat.Docx);
                return outputStream.ToArray();
            }
        }

        //Static method to handle the disparate ways to clear the headers and footers
        private static Document ClearHeadersFooters(Document doc, DocumentBuilder builder, ExistingHeaderFooterHandling handling)
        {
            // None skips the loop, so headers and footers are kept as they are.
            if (handling != ExistingHeaderFooterHandling.None)
            {
                foreach (Section section in doc.Sections)
                {
                    //Logic for clearing the headers and/or footers
                    if (handling == ExistingHeaderFooterHandling.ClearAll)
                        section.ClearHeadersFooters();
                    else
                    {
                        //Iterates each header/footer in each section and if the type is the one specified in the enum, it removes the header/footer
                        foreach (HeaderFooter headerFooter in section.HeadersFooters)
                        {
                            // Clearing the child nodes empties the header/footer but keeps it in
                            // the section, unlike ClearAll.
                            if (headerFooter.IsHeader && handling == ExistingHeaderFooterHandling.ClearHeaders)
                                headerFooter.ChildNodes.Clear();
                            else if (!headerFooter.IsHeader && handling == ExistingHeaderFooterHandling.ClearFooters)
                                headerFooter.ChildNodes.Clear();
                        }
                    }
                }
            }

            return doc;
        }

        //Static method to replace a bookmark's value, the file is a document that has bookmarks already constructed, and the replace with text is the text to replace the bookmark area with
        public static byte[] ReplaceTextAtBookmarks(byte[] fileContents, DocumentPhrase[] phrases, bool everyInstance)
        {
            //Sanity check - Provided file cannot be null
            if (fileContents == null)
                throw new System.Exception("File cannot be null.");

            //Sets the License for Aspose.Words
            DocumentManagementMethods.SetLicenseWords();
            Document doc = new Document(new MemoryStream(fileContents));
            foreach (DocumentPhrase curPhrase in phrases)
            {
                ReplaceBookmarkText(doc, curPhrase.Name, curPhrase.Text, everyInstance);
            }
            using (MemoryStream outputStream = new MemoryStream())
            {
                doc.Save(outputStream, SaveFormat.Docx);
                return outputStream.ToArray();
            }
        }

        public static byte[] ReplaceTextAtBookmark(byte[] fileContents, string bookmarkName, string replaceWithText, bool everyInstance)
        {
            //Sanity check - Provided file cannot be null
            if (fileContents == null)
                throw new System.Exception("File cannot be null.");

            //Sets the License for Aspose.Words
            DocumentManagementMethods.SetLicenseWords();

            Document doc = new Document(new MemoryStream(fileContents));

            ReplaceBookmarkText(doc, bookmarkName, replaceWithText, everyInstance);

            using (MemoryStream outputStream = new MemoryStream())
            {
                doc.Save(outputStream, SaveFormat.Docx);
                return outputStream.ToArray();
            }
        }

        public static void ReplaceBookmarkText(Document doc, string bookmarkName, string replaceWithText, bool everyInstance)
        {
            if (everyInstance)
            {
                // The matches are copied to an array before any text is set, so the loop does not
                // enumerate the bookmark collection while changing it.
                Bookmark[] bookmarks = doc.Range.Bookmarks.Where(entry => entry.Name == bookmarkName).ToArray();

                //Processes every single bookmark with the name in the document if the flag is set to true, or just the first one if set to false
                foreach (Bookmark bookmark in bookmarks)
                {
                    bookmark.Text = replaceWithText;
                }
            }
            else
            {
                // Looks up a single bookmark by name, and throws below when none exists.
                Bookmark bookmark = doc.Range.Bookmarks[bookmarkName];

                //If the bookmark cannot be found, an error is thrown
                if (bookmark == null)
                    throw new LoggedException("Bookmark '" + bookmarkName + "' not found in document");

                bookmark.Text = replaceWithText;
            }
        }

        public static string GetTextAtBookmark(byte[] fileContents, string bookmarkName)
        {
            //Sanity check - Provided file cannot be null
            if (fileContents == null)
                throw new System.Exception("File cannot be null.");

            //Sets the License for Aspose.Words
            DocumentManagementMethods.SetLicenseWords();

            Document doc = new Document(new MemoryStream(fileContents));
            Bookmark bm = doc.Range.Bookmarks[bookmarkName];
            if (bm == null)
            {
                throw new LoggedException("Bookmark '" + bookmarkName + "' not found in document");
            }

            return bm.Text;
        }

        public static string[] GetBookmarks(byte[] documentContents)
        {
            //Sets the License for Aspose.Words
            DocumentManagementMethods.SetLicenseWords();
            Document doc = new Document(new MemoryStream(documentContents));
            // Names come back in the order the bookmarks appear in the document.
            return doc.Range.Bookmarks.Select(entry => entry.Name).ToArray();
        }

        /// <summary>
        /// Method to return the tokens in a document with a specific start and end character
        /// </summary>
        /// <param name="documentContents">The document bytes to search in</param>
        /// <param name="tokenStart">The starting characters</param>
        /// <param name="tokenEnd">The ending characters</param>
        /// <param name="matchCase">Whether or not to match the case of each token</param>
        /// <returns>Returns an array of unique tokens found in the document passed in</returns>
        public static string[] GetTokens(byte[] documentContents, string tokenStart = "{", string tokenEnd = "}", bool matchCase = true)
        {
            try {
                //Sets the License for Aspose.Words
                DocumentManagementMethods.SetLicenseWords();

                //Opens the document in Aspose
                Document doc = new Document(new MemoryStream(documentContents));

                //Creates the Find parameters in Aspose
                Aspose.Words.Replacing.FindReplaceOptions findReplaceOptions = new Aspose.Words.Replacing.FindReplaceOptions();

                //Creates a callback object for Aspose.Words to manage processing and return every instance of the value being searched for. The bool tells Aspose to return non duplicated values in the document (in the contents and in the matched values both)
                AggregateResultsReplacingCallback aggregateValuesCallback = new AggregateResultsReplacingCallback(skipReplacing: true);

                //Sets the Replace Callback object on the FindReplaceOptions object to the callback object created for this run
                findReplaceOptions.ReplacingCallback = aggregateValuesCallback;

                //Creates a regex string to find tokens in a document with the specific start and end delimiters
                Regex regex = new Regex(Regex.Escape(tokenStart) + @"(.*?)" + Regex.Escape(tokenEnd));

                //Replaces the string tokens in the document, but more importantly passes each token found to the callback object. Each value is the regex string that will be matched in the document, which our callback method above is equipped to handle
                doc.Range.Replace(regex, "", findReplaceOptions);

                //Returns an array of unique strings found in the document
                return aggregateValuesCallback.GetMatchedValues(matchCase);
            }
            catch(Exception ex)
            {
                // Any failure, including null contents, is wrapped so the caller receives one
                // logged exception type.
                throw new LoggedException("Error getting tokens from document", ex);
            }
        }

        /// <summary>
        /// Method to take in a document, an array of strings (tokens), and return the document passed in with the tokens replaced with the string provided
        /// </summary>
        /// <param name="documentContents">The document bytes to replace the text in</param>
        /// <param name="phrases">The text to search for in the document (tokens)</param>
        /// <param name="matchCase">Optional parameter defaulted to true - determines if the process will match the case of the token</param>
        /// <returns>Returns the document in bytes with the tokens replaced</returns>
        public static byte[] ReplaceTextByTokens(byte[] documentContents, DocumentPhrase[] phrases, bool matchCase = true)
        {
            try {
                //Sets the License for Aspose.Words
                DocumentManagementMethods.SetLicenseWords();

                //Opens the document in Aspose
                Document doc = new Document(new MemoryStream(documentContents));

                //Creates the Find parameters in Aspose
                FindReplaceOptions findReplaceOptions = new FindReplaceOptions();

                //Tells the find an replace options to match the case of the tokens found
                findReplaceOptions.MatchCase = matchCase;

                //Loops through each token, replacing the token text with the corresponding phrases array index
                foreach (DocumentPhrase curPhrase in phrases)
                {
                    //Control characters (to maintain new lines) have to be appended into the Word document when a replace occurs. Here we are converting \n, \r, and \r\n to Aspose ASCII control characters to be replaced in the text
                    string replaceText = curPhrase.Text;

                    // Newlines become line breaks inside the paragraph, so the replacement does
                    // not split the paragraph.
                    replaceText = ConvertNewLineToControlChar(replaceText);

                    // Phrases run in array order against the document as already changed, so text
                    // inserted by one phrase can be matched by a later one.
                    doc.Range.Replace(curPhrase.Name, replaceText, findReplaceOptions);
                }

                using (MemoryStream outputStream = new MemoryStream())
                {
                    doc.Save(outputStream, SaveFormat.Docx);
                    return outputStream.ToArray();
                }
            }
            catch(Exception ex)
            {
                throw new LoggedException("Error replacing text by tokens", ex);
            }
        }

        /// <summary>
        /// Method to take in a document, a string (token), and return the document passed in with the token replaced with the string provided
        /// </summary>
        /// <param name="documentContents">The document bytes to replace the text in</param>
        /// <param name="token">The text to search for in the document (token)</param>
        /// <param name="replaceText">The text to replace the token with</param>
        /// <param name="matchCase">Optional parameter defaulted to true - determines if the process will match the case of the token</param>
        /// <returns>Returns the document in bytes with the tokens replaced</returns>
        public static byte[] ReplaceTextByToken(byte[] documentContents, string token, string replaceText, bool matchCase = true)
        {
            try
            {
                //Sets the License for Aspose.Words
                DocumentManagementMethods.SetLicenseWords();

                //Opens the document in Aspose
                Document doc = new Document(new MemoryStream(documentContents));

                //Creates the Find parameters in Aspose
                FindReplaceOptions findReplaceOptions = new FindReplaceOptions();

                //Tells the find an replace options to match the case of the tokens found
                findReplaceOptions.MatchCase = matchCase;

                //Control characters (to maintain new lines) have to be appended into the Word document when a replace occurs. Here we are converting \n, \r, and \r\n to Aspose ASCII control characters to be replaced in the text
                replaceText = ConvertNewLineToControlChar(replaceText);

                // Replaces every occurrence of the token in the whole document range, not just the
                // first.
                doc.Range.Replace(token, replaceText, findReplaceOptions);

                using (MemoryStream outputStream = new MemoryStream())
                {
                    doc.Save(outputStream, SaveFormat.Docx);
                    return outputStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error replacing text by token " + token, ex);
            }
        }

        //Method to convert new lines to Control Characters - Aspose ASCII control characters are appended into the Word document when a replace occurs with a new line.
        public static string ConvertNewLineToControlChar(string text)
        {
            // "\r\n" is replaced first; otherwise its "\r" and "\n" would each turn into a
            // separate line break, giving two breaks for one newline.
            return text.Replace("\r\n", ControlChar.LineBreak).Replace("\r", ControlChar.LineBreak).Replace("\n", ControlChar.LineBreak);
        }

        //Method to convert Control Characters to new lines - Aspose ASCII control characters are appended into the Word document when a replace occurs with a new line
        public static string ConvertControlCharToNewLine(string text)
        {
            // Every line break becomes "\r\n", so text that used bare "\n" does not come back
            // unchanged.
            return text.Replace(ControlChar.LineBreak, "\r\n");
        }

        public enum AppendHeaderFooterType
        {
            [Description("Append To Beginning")]
            AppendBeginning = 0,
            [Description("Append To End")]
            AppendEnd = 1
        }

        /// <summary>
        /// The integer values may be stored or serialized elsewhere, so changing them could remap
        /// saved settings.
        /// </summary>
        public enum ExistingHeaderFooterHandling
        {
            [Description("Keep Existing")]
            None = 0,
            [Description("Clear All Headers and Footers")]
            ClearAll = 1,
            [Description("Clear Headers")]
            ClearHeaders = 2,
            [Description("Clear Footers")]
            ClearFooters = 3
        }
    }
}
