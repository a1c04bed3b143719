/*
 * Keeps full text indexes on disk with Lucene.Net 4.8, one directory per index name under a
 * FullTextIndexes folder. Every write opens its own directory and IndexWriter inside a shared
 * lock, then commits and disposes them, so nothing stays open between calls. Documents are keyed
 * by an id stored as one exact term, which is how updates and deletes find them. The searches
 * either escape the text or parse it as query syntax, and RunSearch caps the hit count, filters by
 * score and returns distinct ids in score order. A small text file beside the indexes holds the
 * last processed date as ticks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Util;
using TorveNor.Data.DataTypes;
using LuceneDirectory = Lucene.Net.Store.Directory;
using FSDirectory = Lucene.Net.Store.FSDirectory;
using LuceneDocument = Lucene.Net.Documents.Document;

namespace TorveNor.ServiceLayer.Services.FullTextSearch
{
    /// <summary>
    /// Full text indexes kept as Lucene indexes under the instance's "FullTextIndexes" directory,
    /// one per index name. A document is an entity id with its text and date; searches return the
    /// ids of the matching documents, best match first.
    /// </summary>
    public static class LuceneHelper
    {
        private const LuceneVersion VERSION = LuceneVersion.LUCENE_48;
        private const string ID_FIELD = "id";
        private const string TEXT_FIELD = "text";
        private const string DATE_FIELD = "date";
        private const string LAST_PROCESSED_FILE = "last_processed_date.txt";

        /// <summary>
        /// Serializes the writers of this process, because Lucene allows one open IndexWriter per
        /// index and a second writer on the same index would fail to get its write lock.
        /// </summary>
        private static readonly object writeLock = new object();

        private static string GetIndexBaseDirectory()
        {
            // Falls back to the application directory when there are no instance settings or no
            // base directory. The folder is created on every call, which does nothing when it
            // already exists.
            string baseDirectory = Settings.InstanceSettings != null && !string.IsNullOrEmpty(Settings.InstanceSettings.BaseDirectory)
                ? Settings.InstanceSettings.BaseDirectory
                : AppContext.BaseDirectory;
            string path = Path.Combine(baseDirectory, "FullTextIndexes");
            System.IO.Directory.CreateDirectory(path);
            return path;
        }

        private static LuceneDirectory OpenDirectory(string indexName)
        {
            if (string.IsNullOrEmpty(indexName))
                throw new ArgumentNullException("indexName");
            return FSDirectory.Open(new DirectoryInfo(Path.Combine(GetIndexBaseDirectory(), indexName)));
        }

        private static IndexWriter OpenWriter(LuceneDirectory directory, OpenMode mode)
        {
            // Writers use the same StandardAnalyzer as the query parser, so indexed text and
            // searched text are split into terms alike.
            return new IndexWriter(directory, new IndexWriterConfig(VERSION, new StandardAnalyzer(VERSION)) { OpenMode = mode });
        }

        public static bool IsIndexExist(string indexName)
        {
            using (LuceneDirectory directory = OpenDirectory(indexName))
            {
                return DirectoryReader.IndexExists(directory);
            }
        }

        /// <summary>
        /// Creates the index empty; an existing index of that name is emptied.
        /// </summary>
        public static void CreateIndex(string indexName)
        {
            lock (writeLock)
            {
                using (LuceneDirectory directory = OpenDirectory(indexName))
                using (IndexWriter writer = OpenWriter(directory, OpenMode.CREATE))
                {
                    // OpenMode.CREATE replaces any index already there, and the commit writes the
                    // empty index so that IsIndexExist and the searches can see it.
                    writer.Commit();
                }
            }
        }

        private static LuceneDocument CreateDocument(string id, string text, DateTime dateTime)
        {
            LuceneDocument document = new LuceneDocument();
            // A StringField is indexed as one untokenized term, so the Term lookups in
            // UpdateDocument and Clean match the whole id. It is stored so that searches can read
            // it back.
            document.Add(new StringField(ID_FIELD, id, Field.Store.YES));
            // The text is analyzed for search but not stored, so it cannot be read back from the
            // index, and null text becomes an empty field.
            document.Add(new TextField(TEXT_FIELD, text ?? string.Empty, Field.Store.NO));
            // The date is kept as its tick count in invariant digits; for example,
            // DateTime.MinValue gives "0".
            document.Add(new StringField(DATE_FIELD, dateTime.Ticks.ToString(CultureInfo.InvariantCulture), Field.Store.YES));
            return document;
        }

        public static void AddDocument(string indexName, string id, string text, DateTime dateTime)
        {
            lock (writeLock)
            {
                using (LuceneDirectory directory = OpenDirectory(indexName))
                using (IndexWriter writer = OpenWriter(directory, OpenMode.CREATE_OR_APPEND))
                {
                    // Adds without looking for the id, so adding the same id twice leaves two
                    // documents, and RunSearch then returns that id once.
                    writer.AddDocument(CreateDocument(id, text, dateTime));
                    writer.Commit();
                }
            }
        }

        /// <summary>
        /// Replaces the documents of the id with the new text, or adds it when there is none.
        /// </summary>
        public static void UpdateDocument(string indexName, string id, string text, DateTime dateTime)
        {
            lock (writeLock)
            {
                using (LuceneDirectory directory = OpenDirectory(indexName))
                using (IndexWriter writer = OpenWriter(directory, OpenMode.CREATE_OR_APPEND))
                {
                    // Lucene deletes every document whose id term matches and adds the new
                    // document in one operation.
                    writer.UpdateDocument(new Term(ID_FIELD, id), CreateDocument(id, text, dateTime));
                    writer.Commit();
                }
            }
        }

        /// <summary>
        /// Removes the documents of the id from the index.
        /// </summary>
        public static void Clean(string indexName, string id)
        {
            lock (writeLock)
            {
                using (LuceneDirectory directory = OpenDirectory(indexName))
                using (IndexWriter writer = OpenWriter(directory, OpenMode.CREATE_OR_APPEND))
                {
                    writer.DeleteDocuments(new Term(ID_FIELD, id));
                    writer.Commit();
                }
            }
        }

        public static string[] Search(string indexName, string searchText)
        {
            return SearchReturnOnCount(indexName, searchText, int.MaxValue);
        }

        /// <summary>
        /// At most desiredCount ids. Without allowWildCardQuery the text is taken literally (query
        /// syntax escaped); the operator joins the words of the text.
        /// </summary>
        public static string[] SearchReturnOnCount(string indexName, string searchText, int desiredCount, bool allowWildCardQuery = false, LuceneOperator luceneOperator = LuceneOperator.OR)
        {
            if (string.IsNullOrWhiteSpace(searchText))
                return new string[0];
            QueryParser parser = CreateParser(luceneOperator);
            parser.AllowLeadingWildcard = allowWildCardQuery;
            // Escape makes query syntax literal, so "a AND b*" is searched as plain words. With
            // allowWildCardQuery the text is parsed as written, leading wildcards are allowed, and
            // bad syntax makes Parse throw.
            Query query = parser.Parse(allowWildCardQuery ? searchText : QueryParserBase.Escape(searchText));
            // A desiredCount of zero or less means no limit, and a minimum score of 0 lets every
            // non-negative score through.
            return RunSearch(indexName, query, desiredCount <= 0 ? int.MaxValue : desiredCount, 0f);
        }

        /// <summary>
        /// The ids whose score is at least the given score.
        /// </summary>
        public static string[] SearchReturnOnScore(string indexName, string searchText, float score)
        {
            if (string.IsNullOrWhiteSpace(searchText))
                return new string[0];
            // Always uses OR, so a document matching any one word of the text is a hit, ranked by
            // how well it matches.
            Query query = CreateParser(LuceneOperator.OR).Parse(QueryParserBase.Escape(searchText));
            return RunSearch(indexName, query, int.MaxValue, score);
        }

        /// <summary>
        /// Like SearchReturnOnScore, with the text read as Lucene query syntax.
        /// </summary>
        public static string[] SearchQueryReturnOnScore(string indexName, string luceneQuery, float score)
        {
            if (string.IsNullOrWhiteSpace(luceneQuery))
                return new string[0];
            // The text is not escaped, so fields, operators and wildcards take effect and
            // malformed syntax makes Parse throw. Leading wildcards stay off.
            Query query = CreateParser(LuceneOperator.OR).Parse(luceneQuery);
            return RunSearch(indexName, query, int.MaxValue, score);
        }

        private static QueryParser CreateParser(LuceneOperator luceneOperator)
        {
            // Words without an explicit field search the text field. Under AND every word must
            // occur, so "red car" needs both words, while under OR either word is enough.
            return new QueryParser(VERSION, TEXT_FIELD, new StandardAnalyzer(VERSION))
            {
                DefaultOperator = luceneOperator == LuceneOperator.AND ? Operator.AND : Operator.OR
            };
        }

        private static string[] RunSearch(string indexName, Query query, int count, float minScore)
        {
            using (LuceneDirectory directory = OpenDirectory(indexName))
            {
                // An index name that was never created or written to returns no ids instead of an
                // error.
                if (!DirectoryReader.IndexExists(directory))
                    return new string[0];
                using (DirectoryReader reader = DirectoryReader.Open(directory))
                {
                    IndexSearcher searcher = new IndexSearcher(reader);
                    // The hit count is clamped between 1 and the reader's document count. With
                    // count int.MaxValue and 250 documents it asks for 250, and an empty index
                    // still asks for 1.
                    TopDocs topDocs = searcher.Search(query, Math.Max(1, Math.Min(count, Math.Max(1, reader.MaxDoc))));
                    List<string> ids = new List<string>();
                    // Hits arrive in descending score order and the filter keeps that order, so a
                    // duplicated id keeps the position of its best hit.
                    foreach (ScoreDoc scoreDoc in topDocs.ScoreDocs.Where(sd => sd.Score >= minScore))
                    {
                        string id = searcher.Doc(scoreDoc.Doc).Get(ID_FIELD);
                        if (id != null && !ids.Contains(id))
                            ids.Add(id);
                    }
                    return ids.ToArray();
                }
            }
        }

        /// <summary>
        /// When the full text listener last indexed the changes; DateTime.MinValue before the
        /// first run.
        /// </summary>
        public static DateTime GetLastProcessdDate()
        {
            // A missing file or content that does not parse as ticks yields DateTime.MinValue.
            string file = Path.Combine(GetIndexBaseDirectory(), LAST_PROCESSED_FILE);
            long ticks;
            if (File.Exists(file) && long.TryParse(File.ReadAllText(file).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
                return new DateTime(ticks);
            return DateTime.MinValue;
        }

        public static void UpdateLastProcessedDate(DateTime processedDate)
        {
            File.WriteAllText(Path.Combine(GetIndexBaseDirectory(), LAST_PROCESSED_FILE), processedDate.Ticks.ToString(CultureInfo.InvariantCulture));
        }
    }
}
