/*
 * Runs one-time startup maintenance and records each finished job as a ChecksPerformed entity so
 * it is not repeated. The first job refreshes the search contents of every stored AbstractDataType
 * entity. The second starts a full-text index rebuild once per code version.
 */
using System.Linq;
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.DataStructure
{
	public class EnsureTypesAreSearchable : IInitializable, IInializableOrder
    {
        /// <summary>
        /// Largest int value, so no other ordinal can sort after this initializer.
        /// </summary>
        public int Ordinal { get {
            return int.MaxValue;
        } }

        static ORM<EntityHeaderData> entityHeaderORM = new ORM<EntityHeaderData>();

        public void Initialize()
        {
            if(!EntityCache<ChecksPerformed>.GetCache().AllEntities.Any(e => e.CheckName == "DataTypeSearchUpdate2"))
            {
                // The marker is stored before the work runs, so a failure midway does not cause a
                // retry on the next start.
                new ChecksPerformed()
                {
                    CheckDateTime = DateTime.Now,
                    CheckName = "DataTypeSearchUpdate2"
                }.Store();
                foreach (Type t in TorveNor.Utilities.TypeUtilities.FindAllPublicTypes(typeof(AbstractDataType)))
                {
                    foreach (AbstractDataType o in entityHeaderORM.Fetch(t, false, false).OfType<AbstractDataType>())
                    {
                        o.UpdateSearchContents();
                    }
                }
                
            }
            // The check name includes ZenriVia.CODE_VERSION, so a new value makes this run again.
            if (!EntityCache<ChecksPerformed>.GetCache().AllEntities.Any(e => e.CheckName == "RebuildSearchIndex" + ZenriVia.CODE_VERSION))
            {
                new ChecksPerformed()
                {
                    CheckDateTime = DateTime.Now,
                    CheckName = "RebuildSearchIndex" + ZenriVia.CODE_VERSION
                }.Store();

                // The marker is stored even when full-text search is off, so turning it on later
                // does not trigger this rebuild for the same version.
                if (FolderService.USE_FULL_TEXT_SEARCH && Settings.GetSettings().UseLuceneFullTextSearch)
                    global::TorveNor.ServiceLayer.Services.Folder.InitFullText.StartRebuildFullTextIndex();
            }
            
        }
    }
}
