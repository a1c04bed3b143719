/*
 * Declares a WCF service contract for full-text indexing and search over documents keyed by an Id
 * string. Callers can build an index, add, update or remove documents, and query for string arrays
 * of results. Every operation takes the caller's user context first. Most operations come in
 * pairs, where the longer form also names the index to act on. Search variants differ by taking a
 * desired count, a score, or wildcard and operator options.
 */
using System;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Store;
using Lucene.Net.Search;
using Lucene.Net.Index;
using Lucene.Net.Documents;
using Lucene.Net.Util;
using Lucene.Net.QueryParsers;
using Lucene.Net.Analysis;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.FullTextSearch
{
    /// <summary>
    /// The ServiceContract attribute, together with OperationContract on each member, exposes these
    /// members as remote WCF operations. Implementers must also satisfy IAuthenticatedService.
    /// </summary>
    [ServiceContract]
    public interface IFullTextSearchService : IAuthenticatedService
    {
        [OperationContract]
        void CreateIndex(ServiceLayer.Utilities.AbstractUserContext userContext);

        /// <summary>
        /// The indexName forms let the caller choose which index to use, and the shorter forms
        /// leave it out. Keep both halves of a pair in step when changing parameters.
        /// </summary>
        [OperationContract]
        void CreateIndexWithIndexName(ServiceLayer.Utilities.AbstractUserContext userContext, string indexName);

        [OperationContract]
        string[] SearchByIndexName(ServiceLayer.Utilities.AbstractUserContext userContext, string indexName, string searchText);

        [OperationContract]
        string[] Search(ServiceLayer.Utilities.AbstractUserContext userContext, string searchText);

        [OperationContract]
        string[] SearchReturnOnCountByIndexName(ServiceLayer.Utilities.AbstractUserContext userContext, string indexName, string searchText, int desiredCount);

        [OperationContract]
        string[] SearchReturnOnCount(ServiceLayer.Utilities.AbstractUserContext userContext, string searchText, int desiredCount);

        /// <summary>
        /// This operation takes a query string named luceneQuery rather than plain search text, and
        /// it has no form without indexName.
        /// </summary>
        [OperationContract]
        string[] SearchQueryRelevanceOnScoreByIndexName(ServiceLayer.Utilities.AbstractUserContext userContext, string indexName, string luceneQuery, float score);

        [OperationContract]
        string[] SearchRelevanceOnScoreByIndexName(ServiceLayer.Utilities.AbstractUserContext userContext, string indexName, string searchText, float score);

        [OperationContract]
        string[] SearchRelevanceOnScore(ServiceLayer.Utilities.AbstractUserContext userContext, string searchText, float score);

        /// <summary>
        /// The Id given here is the same key that UpdateDocument and Clean take. A DateTime is
        /// stored alongside the text.
        /// </summary>
        [OperationContract]
        void AddDocument(ServiceLayer.Utilities.AbstractUserContext userContext, string Id, string text, DateTime dateTime);

        [OperationContract]
        void AddDocumentWithIndexName(ServiceLayer.Utilities.AbstractUserContext userContext, string indexName, string Id, string text, DateTime dateTime);

        [OperationContract]
        void UpdateDocument(ServiceLayer.Utilities.AbstractUserContext userContext, string Id, string text, DateTime dateTime);

        [OperationContract]
        void UpdateDocumentWithIndexName(ServiceLayer.Utilities.AbstractUserContext userContext, string indexName, string Id, string text, DateTime dateTime);

        [OperationContract]
        void Clean(ServiceLayer.Utilities.AbstractUserContext userContext, string Id);

        [OperationContract]
        void CleanWithIndexName(ServiceLayer.Utilities.AbstractUserContext userContext, string indexName, string Id);

        /// <summary>
        /// This is the only operation that takes allowWildCardQuery and a LuceneOperator. It has no
        /// form without indexName.
        /// </summary>
        [OperationContract]
        string[] SearchReturnOnCountByIndexNameAndWildCard(ServiceLayer.Utilities.AbstractUserContext userContext, string indexName, string searchText, int desiredCount, bool allowWildCardQuery, LuceneOperator luceneOperator);
    }
}
