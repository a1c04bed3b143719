/*
 * Keeps piece-by-piece editing sessions for a select-value mapping in a static time-bound cache
 * keyed by a new GUID string. A session starts from a property grid editing context: an editor is
 * registered, the select-value property's path is found, a partial snapshot of that node is taken
 * and an edit begins on its root piece. Each change runs a SequenceBuilder over the current root,
 * stores the resulting root back in the session and returns a fresh SequentialEditSession view.
 * Saving ends the edit and writes the root to the property; cancelling always closes the session.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit.Mapping
{
    /// <summary>
    /// Edits a select-value mapping one piece at a time. A session holds the piece chain taken
    /// from a property grid editing context; saving writes the chain back to that property.
    /// </summary>
    [RegisterUser]
    public class SequentialService
    {
        #region Singleton

        public static SequentialService Instance => ServicesHolder.GetService<SequentialService>(() => new SequentialService());
        #endregion

        /// <summary>
        /// Open sessions by id; an abandoned session expires after 30 minutes.
        /// </summary>
        private static TimeBoundCache<string, PieceSession> sessions = new TimeBoundCache<string, PieceSession>(TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(20));

        /// <summary>
        /// An empty id and an id the cache yields null for both end in the same LoggedException.
        /// Every caller below can therefore rely on a non-null session.
        /// </summary>
        public static PieceSession GetSession(string sessionId)
        {
            PieceSession session = string.IsNullOrEmpty(sessionId) ? null : sessions[sessionId];
            if (session == null)
            {
                throw new LoggedException("Sequence editing session " + sessionId + " not found.");
            }
            return session;
        }

        /// <summary>
        /// Opens the editing context and starts a session on its select-value property, found by
        /// its "piece" editor configuration.
        /// </summary>
        public static SequentialEditSession StartEditingValue(AbstractUserContext userContext, MappingContext mappingContext, string contextId)
        {
            string editingContextId = ContextProviderService.Instance.RegisterEditor(userContext, contextId);
            ContextProviderNode snapshot = ContextProviderService.Instance.GetSnapshot(userContext, editingContextId);
            string[] path = SelectValueHelper.GetPathForSelectMapping(snapshot);
            if (path == null)
            {
                throw new LoggedException("The editing context has no value to select.");
            }
            // The new editing context id and the found path are passed on, so the session edits
            // exactly that property.
            return Instance.StartEditSession(userContext, mappingContext, editingContextId, path);
        }

        public SequentialEditSession StartEditSession(AbstractUserContext userContext, MappingContext mappingContext, string editingContextId, string[] path)
        {
            ContextProviderNode node = ContextProviderService.Instance.GetPartialSnapshot(userContext, editingContextId, path);
            PieceSession session = new PieceSession(mappingContext, node, path, editingContextId);
            // BeginEdit here pairs with EndEdit on save or CancelEdit on cancel. A null root skips
            // all three.
            session.Root?.BeginEdit();

            string sessionId = Guid.NewGuid().ToString();
            // The session is reachable only through this new id, which is returned inside the
            // session view.
            sessions[sessionId] = session;
            return new SequentialEditSession(session, sessionId);
        }

        public SequentialEditSession GetEditSession(AbstractUserContext userContext, string sessionId)
        {
            return new SequentialEditSession(GetSession(sessionId), sessionId);
        }

        public SequentialEditSession AddPiece(AbstractUserContext userContext, string sessionId, string nextPieceName)
        {
            return Change(sessionId, builder => builder.AddPiece(nextPieceName));
        }

        public SequentialEditSession RemovePiece(AbstractUserContext userContext, string sessionId, string pieceId)
        {
            return Change(sessionId, builder => builder.RemovePiece(pieceId));
        }

        public SequentialEditSession Update(AbstractUserContext userContext, string sessionId, SelectValuePieceDto dto)
        {
            return Change(sessionId, builder => builder.Update(dto));
        }

        /// <summary>
        /// The old piece and the ones after it are dropped and the new piece is added in its place.
        /// </summary>
        public SequentialEditSession ReplacePiece(AbstractUserContext userContext, string sessionId, string oldPieceId, string nextPieceName)
        {
            // Both steps run on one builder inside a single Change, so the session root is
            // replaced once, after both the removal and the addition.
            return Change(sessionId, builder =>
            {
                builder.RemovePiece(oldPieceId);
                builder.AddPiece(nextPieceName);
            });
        }

        /// <summary>
        /// The whole chain is rebuilt from a dotted data path.
        /// </summary>
        public SequentialEditSession ReplaceByPath(AbstractUserContext userContext, string sessionId, string path)
        {
            PieceSession session = GetSession(sessionId);
            // The root is replaced outright by the piece parsed from path against the context's
            // data descriptions, and the earlier chain is discarded.
            session.Root = SelectValueHelper.ConvertPathToPiece(session.MappingContext.GetDataDescriptions(false), path);
            return new SequentialEditSession(session, sessionId);
        }

        private SequentialEditSession Change(string sessionId, Action<SequenceBuilder> change)
        {
            PieceSession session = GetSession(sessionId);
            // The builder starts from the session's current root. Its Root afterwards, which may
            // be a different object, becomes the session's new root.
            SequenceBuilder builder = new SequenceBuilder(session.Root, session.MappingContext);
            change(builder);
            session.Root = builder.Root;
            return new SequentialEditSession(session, sessionId);
        }

        public SubProperty[] GetSubItems(AbstractUserContext userContext, string sessionId, string pieceId)
        {
            PieceSession session = GetSession(sessionId);
            SequenceBuilder builder = new SequenceBuilder(session.Root, session.MappingContext);
            // Sub-items are worked out against the type the property expects and the mapping
            // context's input data.
            return builder.GetSubItems(pieceId, session.ExpectedDataDescription, ResolveDataUtility.GetInputData(session.MappingContext));
        }

        /// <summary>
        /// Writes the chain back to the property it came from. completeSequenceEditing closes this
        /// session; completePropertyGridEditing also saves the property grid context.
        /// </summary>
        public void SaveEditSession(AbstractUserContext userContext, string sessionId, bool completeSequenceEditing = true, bool completePropertyGridEditing = false)
        {
            PieceSession session = GetSession(sessionId);
            session.Root?.EndEdit();
            // The value is written to the exact grid path the session was opened on, wrapped as
            // the "value" pair.
            ContextProviderService.Instance.SetValue(userContext, session.EditingContextId, session.Path, new DataPair("value", session.Root));
            // With completeSequenceEditing false the session stays cached, so further edits and
            // saves can follow on the same id.
            if (completeSequenceEditing)
            {
                sessions.Remove(sessionId);
            }
            if (completePropertyGridEditing)
            {
                // The grid edit is completed only after the value is written, so the saved context
                // holds the new chain.
                ContextProviderService.Instance.EditComplete(userContext, session.EditingContextId, EditCompleteType.Saved);
            }
        }

        public void CancelEditSession(AbstractUserContext userContext, string sessionId, bool completePropertyGridEditing = false)
        {
            PieceSession session = GetSession(sessionId);
            // Cancelling always drops the session, unlike saving, which keeps it when
            // completeSequenceEditing is false.
            session.Root?.CancelEdit();
            sessions.Remove(sessionId);
            if (completePropertyGridEditing)
            {
                ContextProviderService.Instance.EditComplete(userContext, session.EditingContextId, EditCompleteType.Canceled);
            }
        }

        /// <summary>
        /// Sets a select-value property straight from a dotted data path, without a session.
        /// </summary>
        public void SetFromPath(AbstractUserContext userContext, MappingContext mappingContext, string editingContextId, string[] propertyGridPath, string path)
        {
            // The path is parsed against the same data descriptions as ReplaceByPath but written
            // straight to the grid property. No session is created or touched.
            SelectValuePiece piece = SelectValueHelper.ConvertPathToPiece(mappingContext.GetDataDescriptions(false), path);
            ContextProviderService.Instance.SetValue(userContext, editingContextId, propertyGridPath, new DataPair("value", piece));
        }

        public string[] GetSuggestions(AbstractUserContext userContext, MappingContext mappingContext, string path)
        {
            // A null result from the helper becomes an empty array.
            return SelectValueHelper.GetPathSuggestions(mappingContext.GetDataDescriptions(false), path) ?? new string[0];
        }

        public DataPair[] SearchDataDescription(AbstractUserContext userContext, string sessionId, string criteria, DataDescriptionType ddType)
        {
            PieceSession session = GetSession(sessionId);
            // A null description list is searched as empty.
            DataDescription[] data = session.MappingContext.GetDataDescriptions(false) ?? new DataDescription[0];
            return DataUtilities.SearchDataDescriptions(data, criteria, 5, ddType).ToDataPairs().ToArray();
        }
    }
}
