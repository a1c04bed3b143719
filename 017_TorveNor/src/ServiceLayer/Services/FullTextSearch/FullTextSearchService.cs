/*
 * Exposes full-text search over named indexes by delegating to LuceneHelper. Every public method
 * requires a non-null user context, checked either directly or in the method it forwards to.
 * Methods that take no index name use the index named default. Search and write methods first
 * create the target index when IsIndexExist reports it missing, so a caller does not have to
 * create it beforehand. The search variants differ only in which LuceneHelper query they run:
 * plain, limited by a desired count, count plus wildcard and operator options, or based on a
 * relevance score.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.FullTextSearch
{
    [LogCallEnd]
    [LogCallStart]
    [RegisterUser]
    [Replay.RecordReplay] 
    [ClientEvents.HoldEvents] 
    [AutoRegisterService ("FullTextSearchService", typeof (IFullTextSearchService))]
    public class FullTextSearchService: AuthenticatedService, IFullTextSearchService
    {
        /// <summary>
        /// Resolves the service through ServicesHolder, passing it a factory that constructs this
        /// class.
        /// </summary>
        public static IFullTextSearchService Instance
        {
            get
            {
                return ServicesHolder.GetService<IFullTextSearchService>(() => new FullTextSearchService());
            }
        }

        #region IFullTextSearchService Members

        /// <summary>
        /// A null indexName is rejected, but searchText is passed to LuceneHelper without any
        /// check.
        /// </summary>
        public string[] SearchByIndexName(AbstractUserContext userContext, string indexName, string searchText)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if(indexName == null)
                throw new ArgumentNullException("indexName");

            // Searching an unknown index name creates that index before the search runs.
            if (!LuceneHelper.IsIndexExist(indexName))
            {
                LuceneHelper.CreateIndex(indexName);
            }

            return LuceneHelper.Search(indexName,searchText);
        }

        /// <summary>
        /// userContext is checked here and again in SearchByIndexName, so a null context fails with
        /// the same parameter name either way.
        /// </summary>
        public string[] Search(AbstractUserContext userContext, string searchText)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            return SearchByIndexName(userContext, "default", searchText);
        }

        /// <summary>
        /// desiredCount is passed to LuceneHelper.SearchReturnOnCount unchanged; no range check
        /// happens here.
        /// </summary>
        public string[] SearchReturnOnCountByIndexName(AbstractUserContext userContext, string indexName, string searchText, int desiredCount)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if (indexName == null)
                throw new ArgumentNullException("indexName");

            if (!LuceneHelper.IsIndexExist(indexName))
            {
                LuceneHelper.CreateIndex(indexName);
            }

            return LuceneHelper.SearchReturnOnCount(indexName, searchText, desiredCount);
        }

        /// <summary>
        /// Works like SearchReturnOnCountByIndexName, but also passes the wildcard flag and the
        /// operator to LuceneHelper's query.
        /// </summary>
        public string[] SearchReturnOnCountByIndexNameAndWildCard(AbstractUserContext userContext, string indexName, string searchText, int desiredCount, bool allowWildCardQuery, LuceneOperator luceneOperator)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if (indexName == null)
                throw new ArgumentNullException("indexName");

            if (!LuceneHelper.IsIndexExist(indexName))
            {
                LuceneHelper.CreateIndex(indexName);
            }

            return LuceneHelper.SearchReturnOnCount(indexName, searchText, desiredCount, allowWildCardQuery, luceneOperator);
        }

        public string[] SearchReturnOnCount(AbstractUserContext userContext, string searchText, int desiredCount)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            return SearchReturnOnCountByIndexName(userContext, "default", searchText, desiredCount); 
        }

        /// <summary>
        /// Takes a raw Lucene query string and runs it through SearchQueryReturnOnScore, whereas
        /// SearchRelevanceOnScoreByIndexName sends plain search text to SearchReturnOnScore.
        /// </summary>
        public string[] SearchQueryRelevanceOnScoreByIndexName(AbstractUserContext userContext, string indexName, string luceneQuery, float score)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if (indexName == null)
                throw new ArgumentNullException("indexName");

            if (!LuceneHelper.IsIndexExist(indexName))
            {
                LuceneHelper.CreateIndex(indexName);
            }

            return LuceneHelper.SearchQueryReturnOnScore(indexName, luceneQuery, score);
        }

        /// <summary>
        /// score is passed unchanged along with the search text.
        /// </summary>
        public string[] SearchRelevanceOnScoreByIndexName(AbstractUserContext userContext, string indexName, string searchText, float score)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if (indexName == null)
                throw new ArgumentNullException("indexName");

            if (!LuceneHelper.IsIndexExist(indexName))
            {
                LuceneHelper.CreateIndex(indexName);
            }

            return LuceneHelper.SearchReturnOnScore(indexName, searchText,score);
        }

        /// <summary>
        /// Relevance search over the default index; userContext is checked before delegating.
        /// </summary>
        public string[] SearchRelevanceOnScore(AbstractUserContext userContext, string searchText, float score)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            return SearchRelevanceOnScoreByIndexName(userContext, "default", searchText, score);
        }

        public void CreateIndex(AbstractUserContext userContext)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            CreateIndexWithIndexName(userContext, "default");
        }

        public void CreateIndexWithIndexName(AbstractUserContext userContext, string indexName)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if (indexName == null)
                throw new ArgumentNullException("indexName");

            // Unlike the other methods, this calls CreateIndex without first asking IsIndexExist.
            LuceneHelper.CreateIndex(indexName);
        }

        /// <summary>
        /// userContext is checked in AddDocumentWithIndexName, not here.
        /// </summary>
        public void AddDocument(AbstractUserContext userContext, string Id, string text, DateTime dateTime)
        {
            AddDocumentWithIndexName(userContext, "default", Id, text, dateTime);
        }

        /// <summary>
        /// When the index is missing, it is created first and the document is then added to it.
        /// Unlike the search methods, a null indexName is not
        /// rejected here.
        /// </summary>
        public void AddDocumentWithIndexName(AbstractUserContext userContext, string indexName, string Id, string text, DateTime dateTime)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if (!LuceneHelper.IsIndexExist(indexName))
            {
                LuceneHelper.CreateIndex(indexName);
                LuceneHelper.AddDocument(indexName, Id, text, dateTime);
            }
            else
            {
                LuceneHelper.AddDocument(indexName, Id, text, dateTime);
            }
        }

        /// <summary>
        /// The null check on userContext happens in UpdateDocumentWithIndexName.
        /// </summary>
        public void UpdateDocument(AbstractUserContext userContext, string Id, string text, DateTime dateTime)
        {
            UpdateDocumentWithIndexName(userContext, "default", Id, text, dateTime);
        }

        /// <summary>
        /// When the index is missing, it is created first and the document is then updated in it.
        /// </summary>
        public void UpdateDocumentWithIndexName(AbstractUserContext userContext, string indexName, string Id, string text, DateTime dateTime)
        {
            // As in AddDocumentWithIndexName, a null indexName is not rejected here and is passed
            // on to LuceneHelper.
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if (!LuceneHelper.IsIndexExist(indexName))
            {
                LuceneHelper.CreateIndex(indexName);
                LuceneHelper.UpdateDocument(indexName, Id, text, dateTime);
            }
            else
            {
                LuceneHelper.UpdateDocument(indexName, Id, text, dateTime);
            }
        }

        /// <summary>
        /// Forwards to CleanWithIndexName with the default index, and userContext is checked there.
        /// </summary>
        public void Clean(AbstractUserContext userContext, string Id)
        {
            CleanWithIndexName(userContext, "default", Id);
        }

        public void CleanWithIndexName(AbstractUserContext userContext, string indexName, string Id)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            // A missing index is only created. LuceneHelper.Clean runs only when the index already
            // existed.
            if (!LuceneHelper.IsIndexExist(indexName))
            {
                LuceneHelper.CreateIndex(indexName);
            }
            else
            {
                LuceneHelper.Clean(indexName, Id);
            }
        }

        #endregion
    }
}
