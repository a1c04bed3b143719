/*
 * Keeps in-memory editing sessions for data structures in a static table keyed by a new GUID.
 * Start wraps each member in a DefinedMemberEditor, Get finds the session on later calls, and End
 * removes it and unregisters every context provider it registered. Edits go to the Members list,
 * and ApplyMembers copies that list back into Structure.Children with ids and display order.
 * GetValidationIssues calls ApplyMembers first, and GetValue calls GetValidationIssues, so both
 * see the current list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// One data structure being edited: a working copy of the structure and its members, and the
    /// editors registered for them. Nothing is stored until the session is committed.
    /// </summary>
    internal class DataStructureEditSession
    {
        /// <summary>
        /// Shared by every session in the process; a session stays here until End is called with
        /// its id.
        /// </summary>
        private static readonly SyncDictionary<string, DataStructureEditSession> sessions = new SyncDictionary<string, DataStructureEditSession>();

        /// <summary>
        /// Maps member id to registered editor id. GetMemberEditorId fills it lazily, so each
        /// member is registered at most once per session.
        /// </summary>
        private readonly Dictionary<string, string> memberEditorIds = new Dictionary<string, string>();
        private string structureEditorId;

        public string SessionId { get; private set; }

        public DefinedDataStructure Structure { get; private set; }

        /// <summary>
        /// True for a structure that is not stored yet.
        /// </summary>
        public bool IsNew { get; private set; }

        public List<DefinedMemberEditor> Members { get; private set; }

        public static DataStructureEditSession Start(DefinedDataStructure structure, bool isNew)
        {
            DataStructureEditSession session = new DataStructureEditSession
            {
                SessionId = Guid.NewGuid().ToString(),
                Structure = structure,
                IsNew = isNew,
                Members = (structure.Children ?? new DefinedDataTypeDataMember[0]).Select(m => new DefinedMemberEditor(m)).ToList()
            };
            // Runs before the session is stored, so every member already has an id when GetMember
            // or GetMemberEditorId is first called.
            session.ApplyMembers();
            sessions[session.SessionId] = session;
            return session;
        }

        public static DataStructureEditSession Get(string sessionId)
        {
            DataStructureEditSession session;
            if (string.IsNullOrEmpty(sessionId) || !sessions.TryGetValue(sessionId, out session))
                throw new BusinessRuleException(string.Format("Data structure edit session {0} was not found", sessionId));
            return session;
        }

        public static void End(string sessionId)
        {
            DataStructureEditSession session;
            if (sessionId != null && sessions.TryRemove(sessionId, out session))
            {
                // structureEditorId stays null until GetStructureEditorId has run, so it is
                // filtered out; an unknown or already ended id does nothing.
                foreach (string editorId in session.memberEditorIds.Values.Concat(new[] { session.structureEditorId }).Where(id => id != null))
                    ContextProviderRegistration.UnregisterProvider(editorId);
            }
        }

        public DefinedMemberEditor GetMember(string id)
        {
            // If ids are duplicated, the first member in list order wins.
            DefinedMemberEditor member = Members.FirstOrDefault(m => m.Advanced.Id == id);
            if (member == null)
                throw new BusinessRuleException(string.Format("Member {0} is not in the data structure", id));
            return member;
        }

        /// <summary>
        /// The editor of the structure itself, registered on first use.
        /// </summary>
        public string GetStructureEditorId()
        {
            if (structureEditorId == null)
                structureEditorId = ContextProviderRegistration.RegisterContext(new ReflectionContextProvider(Structure));
            return structureEditorId;
        }

        public string GetMemberEditorId(string id)
        {
            string editorId;
            if (!memberEditorIds.TryGetValue(id, out editorId))
            {
                editorId = ContextProviderRegistration.RegisterContext(new ReflectionContextProvider(GetMember(id)));
                memberEditorIds[id] = editorId;
            }
            return editorId;
        }

        /// <summary>
        /// The working members written back into the structure.
        /// </summary>
        public void ApplyMembers()
        {
            for (int i = 0; i < Members.Count; i++)
            {
                DefinedDataTypeDataMember member = Members[i].Advanced;
                // Example: members [A without id, B] get a new GUID for A and display orders 0 and
                // 1; moving B first and calling again gives B 0 and A 1.
                if (string.IsNullOrEmpty(member.Id))
                    member.Id = Guid.NewGuid().ToString();
                member.DisplayOrder = i;
            }
            Structure.Children = Members.Select(m => m.Advanced).ToArray();
        }

        public DataStructureSessionValue GetValue()
        {
            // Registers an editor for every member on the first call and reuses those ids later.
            // Issues counts issues of every level, while HasValidationIssues is true only for a
            // Fatal one. Each of the two GetValidationIssues calls applies the members again.
            return new DataStructureSessionValue
            {
                ContextId = GetStructureEditorId(),
                SessionId = SessionId,
                Name = Structure.DataTypeName,
                NameSpace = Structure.DataTypeNameSpace,
                CanChangeName = IsNew,
                DataMembers = Members.Select(m => m.GetDataMemberSessionValue(GetMemberEditorId(m.Advanced.Id))).ToArray(),
                OwnedSessions = new string[0],
                Issues = GetValidationIssues().Length,
                HasValidationIssues = GetValidationIssues().Any(v => v.Level == BreakLevel.Fatal)
            };
        }

        public ValidationIssue[] GetValidationIssues()
        {
            ApplyMembers();
            return (Structure.GetValidationIssues() ?? new ValidationIssue[0])
                .Concat(Members.SelectMany(m => m.GetValidationIssues()))
                .ToArray();
        }
    }
}
