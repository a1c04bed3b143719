/*
 * Extension data on a Document that records which revision a stored resource file belongs to.
 * RepositoryResource matches RevisionId against completed check-ins to find the current document,
 * and reads HasPreview when undeleting to decide whether to send the thumbnail. Saving forces the
 * document's content into database storage.
 */
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Document;

namespace Decisions.DesignerRepository
{
    [ExtensionForType(typeof(Document))]
    public class RepositoryResourceFile : AbstractEntityExtensionData
    {
        [ORMField]
        private string revisionId;

        /// <summary>
        /// Runs the base step first, then sets ForceDatabaseStorage only when the owning entity is
        /// a Document.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            if (this.GetEntity() is Document)
            {
                (this.GetEntity() as Document).ForceDatabaseStorage = true;
            }
        }

        public override BaseActionType[] GetEntityActions(BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return base.GetEntityActions(proposedActions, types);
        }

        public override bool IsUserSettable => false;

        #region Accessors
        public string RevisionId
        {
            get { return revisionId; }
            set { revisionId = value; }
        }
        internal bool HasPreview
        {
                get { return this.GetEntity<Document>().HasThumbnail; }
        }
        #endregion
    }
}
