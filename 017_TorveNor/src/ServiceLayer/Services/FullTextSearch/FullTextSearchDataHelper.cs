using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.FullTextSearch
{
    /// <summary>
    /// Keeps the Lucene full text index of the entity headers: one document per entity id, holding
    /// the entity's name, description and search contents.
    /// </summary>
    public static class FullTextSearchDataHelper
    {
        public const string LUCENE_INDEX_NAME = InitFullText.FULL_TEXT_INDEX_NAME;

        private static Log log = new Log("FullTextSearch");

        /// <summary>
        /// Indexes the given entities. With deleteFirst the index is emptied first and the
        /// documents are only added; otherwise each entity's document is replaced.
        /// </summary>
        public static void BuildLuceneDocument(EntityHeaderData[] entities, bool deleteFirst)
        {
            if (deleteFirst || !LuceneHelper.IsIndexExist(LUCENE_INDEX_NAME))
            {
                LuceneHelper.CreateIndex(LUCENE_INDEX_NAME);
            }
            if (entities == null)
            {
                return;
            }
            foreach (EntityHeaderData entity in entities)
            {
                if (entity == null || string.IsNullOrEmpty(entity.Id))
                {
                    continue;
                }
                // A deleted entity found among the changes is taken out rather than indexed.
                if (entity.Deleted)
                {
                    if (!deleteFirst)
                    {
                        LuceneHelper.Clean(LUCENE_INDEX_NAME, entity.Id);
                    }
                    continue;
                }
                string documentText = GetDocumentText(entity);
                if (deleteFirst)
                {
                    LuceneHelper.AddDocument(LUCENE_INDEX_NAME, entity.Id, documentText, entity.ModifiedDate);
                }
                else
                {
                    LuceneHelper.UpdateDocument(LUCENE_INDEX_NAME, entity.Id, documentText, entity.ModifiedDate);
                }
            }
        }

        /// <summary>
        /// Removes the documents of deleted entities. On a first run (deleteFirst) the index was
        /// just built from the live entities, so there is nothing to remove.
        /// </summary>
        public static void CleanLuceneDocument(EntityHeaderData[] entities, bool deleteFirst)
        {
            if (deleteFirst || entities == null || !LuceneHelper.IsIndexExist(LUCENE_INDEX_NAME))
            {
                return;
            }
            foreach (EntityHeaderData entity in entities)
            {
                if (entity != null && !string.IsNullOrEmpty(entity.Id))
                {
                    LuceneHelper.Clean(LUCENE_INDEX_NAME, entity.Id);
                }
            }
        }

        /// <summary>
        /// Builds the whole index again from every entity that is not deleted, and marks the
        /// rebuild time as processed so the listener job continues from there.
        /// </summary>
        public static void ReBuildingFullTextData()
        {
            DateTime thisRun = DateTime.Now;
            log.Info("Rebuilding full text data");
            EntityHeaderData[] entities = new ORM<EntityHeaderData>().Fetch(false, false);
            BuildLuceneDocument(entities, true);
            LuceneHelper.UpdateLastProcessedDate(thisRun);
            log.Info("Rebuilt full text data for {0} entities", entities == null ? 0 : entities.Length);
        }

        private static string GetDocumentText(EntityHeaderData entity)
        {
            return string.Join(" ", new[] { entity.EntityName, entity.EntityDescription, entity.SearchContents }
                .Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
