/*
 * Exposes the property editor's operations as a service. Nearly every method looks up a context
 * provider by registration id through GetProvider and forwards the call, so the provider behind an
 * id holds all editing state between calls, and the service keeps none of its own. A client gets
 * its id from RegisterEditor, RegisterEditorAndGetSnapshot or EditExistingSuggestionList. It then
 * reads snapshots and sets, adds, moves or removes values by path, and closes with
 * UnregisterEditor. Sub contexts for nested properties are registered under their own ids and tied
 * to the parent provider through RegisterOwnedContext.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Server side of the property editor: every call works on the context provider registered
    /// (or created by a registered factory) under the given id.
    /// </summary>
    [AutoRegisterService("ContextProviderService", typeof(IContextProviderService))]
    [RegisterUser]
    public class ContextProviderService : AuthenticatedService
    {
        public static ContextProviderService Instance
        {
            get
            {
                // Returns the registered service, or creates one with the given factory.
                return ServicesHolder.GetService<ContextProviderService>(() => new ContextProviderService());
            }
        }

        /// <summary>
        /// Central lookup used by every forwarding method below; it calls Get with true, whereas
        /// the lookups in UnregisterEditor and KeepContextAlive pass their own flags.
        /// </summary>
        private static IContextProvider GetProvider(string contextProviderRegistrationId)
        {
            return ContextProviderRegistration.Get(contextProviderRegistrationId, true);
        }

        /// <summary>
        /// Makes sure the provider exists (a factory creates it on first use) and returns the id
        /// the editor uses for all later calls.
        /// </summary>
        public string RegisterEditor(AbstractUserContext userContext, string contextProviderId)
        {
            IContextProvider provider = GetProvider(contextProviderId);
            // A provider with no ContextID yet takes the registration id, so GetContextID then
            // returns it; an id already set is kept.
            if (string.IsNullOrEmpty(provider.ContextID))
            {
                provider.ContextID = contextProviderId;
            }
            // The id returned is always the one passed in, unchanged.
            return contextProviderId;
        }

        /// <summary>
        /// The editor is closed: the provider is dropped unless it is kept to be reused.
        /// </summary>
        public void UnregisterEditor(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            // This lookup bypasses GetProvider, and a null result means nothing is unregistered.
            IContextProvider provider = ContextProviderRegistration.Get(contextProviderRegistrationId, false, false, true);
            // Providers flagged AutoReset stay registered.
            if (provider != null && !provider.AutoReset)
            {
                ContextProviderRegistration.UnregisterProvider(contextProviderRegistrationId);
            }
        }

        public ContextProviderNode GetSnapshot(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            IContextProvider provider = GetProvider(contextProviderRegistrationId);
            // An empty path means the root node; only the full snapshot passes the CanCancel flag
            // to the node.
            return ContextProviderNode.CreateNode(provider, new string[0], provider.CanCancel());
        }

        /// <summary>
        /// An editor on the named suggestion list (a new one when there is none of that name),
        /// optionally hooking the property to it first. Saving the editor stores the list.
        /// </summary>
        public ContextProviderNode EditExistingSuggestionList(AbstractUserContext userContext, string listName, string propertyName, bool addPropertyToList)
        {
            // Whitespace-only names are rejected as well as null or empty ones.
            if (string.IsNullOrWhiteSpace(listName))
                throw new ArgumentNullException("listName");
            // Fetched by its primary key, the list name; a name not in storage gives a new,
            // unsaved list with that name.
            SuggestionList list = new ORM<SuggestionList>().Fetch(listName) ?? new SuggestionList { ListName = listName };
            // The property is added in memory only; it reaches storage together with the other
            // edits, and only when the editor is saved.
            if (addPropertyToList)
                list.AddPropertyName(propertyName);
            ReflectionContextProvider provider = new ReflectionContextProvider(list);
            // The handler keeps the list object itself, so it stores exactly what the provider
            // edited; any result other than Saved leaves storage untouched.
            provider.AfterEditComplete += (IContextProvider sender, ContextProviderEditCompleteEventArgs args) =>
            {
                if (args.Result == EditCompleteType.Saved)
                    new ORM<SuggestionList>().Store(list);
            };
            // The provider is new, so it gets a fresh registration id rather than one the caller
            // chose.
            string editorId = ContextProviderRegistration.RegisterContext(provider);
            ContextProviderNode node = GetSnapshot(userContext, editorId);
            // The client needs this id for every later call on this editor.
            node.EditingContextId = editorId;
            return node;
        }

        public ContextProviderNode RegisterEditorAndGetSnapshot(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            string editorId = RegisterEditor(userContext, contextProviderRegistrationId);
            ContextProviderNode node = GetSnapshot(userContext, editorId);
            // Same as EditExistingSuggestionList, so both entry points hand the client its editing
            // id inside the snapshot.
            node.EditingContextId = editorId;
            return node;
        }

        public ContextProviderNode GetPartialSnapshot(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path)
        {
            IContextProvider provider = GetProvider(contextProviderRegistrationId);
            // A null path is treated as the root.
            return ContextProviderNode.CreateNode(provider, path ?? new string[0]);
        }

        /// <summary>
        /// Each path is a '/'-separated property path.
        /// </summary>
        public ContextProviderNode[] GetPartialSnapshots(AbstractUserContext userContext, string contextProviderRegistrationId, string[] paths)
        {
            IContextProvider provider = GetProvider(contextProviderRegistrationId);
            // A null array gives an empty result. Each entry is split on '/', so "Address/City"
            // becomes ["Address", "City"], and a null or empty entry gives the root node. The
            // results keep the order of the paths.
            return (paths ?? new string[0])
                .Select(p => ContextProviderNode.CreateNode(provider, string.IsNullOrEmpty(p) ? new string[0] : p.Split('/')))
                .ToArray();
        }

        public void SetValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, DataPair value)
        {
            // A null DataPair passes null on to the provider instead of throwing here; otherwise
            // only its OutputValue is used.
            GetProvider(contextProviderRegistrationId).SetValue(path, value?.OutputValue);
        }

        public void SetListValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index, DataPair value)
        {
            // Same null handling as SetValue, aimed at the item at the index.
            GetProvider(contextProviderRegistrationId).SetValue(path, index, value?.OutputValue);
        }

        public object GetListValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index)
        {
            return GetProvider(contextProviderRegistrationId).GetValue(path, index);
        }

        public int AddValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, string itemType)
        {
            return GetProvider(contextProviderRegistrationId).AddValue(path, itemType);
        }

        public int InsertValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index, string itemType)
        {
            return GetProvider(contextProviderRegistrationId).InsertValue(path, index, itemType);
        }

        public void RemoveValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index)
        {
            GetProvider(contextProviderRegistrationId).RemoveValue(path, index);
        }

        public int MoveValueUp(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index)
        {
            return GetProvider(contextProviderRegistrationId).MoveValueUp(path, index);
        }

        public int MoveValueDown(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index)
        {
            return GetProvider(contextProviderRegistrationId).MoveValueDown(path, index);
        }

        public void RemoveCommand(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            GetProvider(contextProviderRegistrationId).RemoveCommand();
        }

        public void Submit(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            GetProvider(contextProviderRegistrationId).Submit();
        }

        public ObjectEditorInformation GetObjectEditors(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            return GetProvider(contextProviderRegistrationId).GetObjectEditors();
        }

        public void Cancel(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            GetProvider(contextProviderRegistrationId).Cancel();
        }

        public void CommitChanges(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            GetProvider(contextProviderRegistrationId).CommitChanges();
        }

        public bool CanCancel(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            return GetProvider(contextProviderRegistrationId).CanCancel();
        }

        /// <summary>
        /// Marks the registration as used, so it is not dropped as idle.
        /// </summary>
        public void KeepContextAlive(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            // Get is called only for its effect on the registration; the provider it returns is
            // dropped.
            ContextProviderRegistration.Get(contextProviderRegistrationId, false, true);
        }

        /// <summary>
        /// The id of the context the registration edits.
        /// </summary>
        public string GetContextID(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            return GetProvider(contextProviderRegistrationId).ContextID;
        }

        public ValidationIssue[] GetInvalidReasons(AbstractUserContext userContext, string contextProviderRegistrationId)
        {
            // A null answer from the provider becomes an empty array, so callers never receive
            // null.
            return GetProvider(contextProviderRegistrationId).GetInvalidReasons() ?? new ValidationIssue[0];
        }

        public ValidationIssue[] GetInvalidReasonsForPath(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path)
        {
            return GetProvider(contextProviderRegistrationId).GetInvalidReasons(path) ?? new ValidationIssue[0];
        }

        public void EditComplete(AbstractUserContext userContext, string contextProviderRegistrationId, EditCompleteType completeType)
        {
            GetProvider(contextProviderRegistrationId).EditComplete(completeType);
        }

        /// <summary>
        /// A sub context for the property: it is registered under a new id, owned by the parent
        /// provider, and its id is returned.
        /// </summary>
        public string CreateContextForProperty(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path)
        {
            IContextProvider provider = GetProvider(contextProviderRegistrationId);
            // The parent provider builds the sub context; this method only ties it to the parent
            // and registers it.
            return RegisterOwnedContext(provider, provider.CreateContextForProperty(path));
        }

        public string CreateContextForPropertyWithIndex(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index)
        {
            IContextProvider provider = GetProvider(contextProviderRegistrationId);
            return RegisterOwnedContext(provider, provider.CreateContextForProperty(path, index));
        }

        public string AddValueAndCreateContext(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, string itemType)
        {
            IContextProvider provider = GetProvider(contextProviderRegistrationId);
            return RegisterOwnedContext(provider, provider.AddValueAndCreateContext(path, itemType));
        }

        /// <summary>
        /// Shared by the three sub context methods above.
        /// </summary>
        private static string RegisterOwnedContext(IContextProvider parent, IContextProvider child)
        {
            // When the provider creates no sub context, the client gets a null id and nothing is
            // registered.
            if (child == null)
            {
                return null;
            }
            // Only a child without a parent is adopted, so a child that is already owned keeps its
            // owner and is not added to this parent's owned contexts again.
            if (child.Parent == null)
            {
                child.Parent = parent;
                parent.AddOwnedContext(child);
            }
            // The child is registered on every call, whether or not it was adopted, and the new id
            // goes back to the client.
            return ContextProviderRegistration.RegisterContext(child);
        }
    }
}
