using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Internal;
using TorveNor.Design.Properties.Internal.Commands;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// None is 0, so an unset EditInputsType reads as None.
    /// </summary>
    public enum EditInputsType
    {
        None,
        Additional,
        Centralized,
        All,
        Required
    }
    
    #region Interface Definition


    /// <summary>
    /// The known-type attributes let these node types be serialized where an operation declares a
    /// base type or object. A runtime type missing from the serializer's known types fails to
    /// serialize.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(ContextProviderNodeChangedNotification))]
    [ServiceKnownType(typeof(ContextProviderNode))]
    public interface IContextProviderService : IAuthenticatedService
    {
        /// <summary>
        /// This returns a context id. Most later operations take a contextProviderRegistrationId,
        /// which is a separate id passed to UnregisterEditor and the editing calls.
        /// </summary>
        [OperationContract]
        String CreateContext(AbstractUserContext userContext, string entityId);
        /// <summary>
        /// The argument is the context provider id. The registration id is what the session
        /// operations below expect.
        /// </summary>
        [OperationContract]
        string RegisterEditor(AbstractUserContext userContext, string contextProviderId);
        [OperationContract]
        void UnregisterEditor(AbstractUserContext userContext, string contextProviderRegistrationId);
        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(false)]
        void KeepContextAlive(AbstractUserContext userContext, string contextProviderRegistrationId);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        [MethodCompressReply]
        ContextProviderNode GetSnapshot(AbstractUserContext userContext, string contextProviderRegistrationId);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        [MethodCompressReply]
        ContextProviderNode RegisterEditorAndGetSnapshot(AbstractUserContext userContext, string contextProviderRegistrationId);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        [MethodCompressReply]
        ContextProviderNode GetPartialSnapshot(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        [MethodCompressReply]
        ContextProviderNode[] GetPartialSnapshots(AbstractUserContext userContext, string contextProviderRegistrationId, string[] paths);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(false)]
        void SetValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, DataPair value);

        /// <summary>
        /// The operation name is fixed explicitly, so renaming the C# method keeps the wire name.
        /// Changing the Name string breaks existing clients.
        /// </summary>
        [OperationContract(Name = "SetListValue")]
        [ForwardCallToContextProviderRegistrationOwner(false)]
        void SetListValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index, DataPair value);

        /// <summary>
        /// The result is typed object, so the runtime value must be a type the serializer knows.
        /// Otherwise the reply cannot be serialized.
        /// </summary>
        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        object GetListValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index);

        /// <summary>
        /// itemType names the type of item to add, so the list knows which concrete type to create,
        /// as in IContextProvider.AddValue.
        /// </summary>
        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        int AddValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, string itemType);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        int InsertValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index, string itemType);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        void RemoveValue(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        int MoveValueUp(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        int MoveValueDown(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index);
        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        void RemoveCommand(AbstractUserContext userContext, string contextProviderRegistrationId);

        /// <summary>
        /// WCF does not allow two operations with the same name. The path overload of
        /// IContextProvider.GetInvalidReasons is exposed separately, and both names are part of the
        /// contract.
        /// </summary>
        [OperationContract(Name = "GetInvalidReasons")]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        ValidationIssue[] GetInvalidReasons(AbstractUserContext userContext, string contextProviderRegistrationId);

        /// <summary>
        /// This is the path variant of GetInvalidReasons, kept under its own operation name for the
        /// same reason.
        /// </summary>
        [OperationContract(Name = "GetInvalidReasonsForPath")]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        ValidationIssue[] GetInvalidReasonsForPath(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(false)]
        void EditComplete(AbstractUserContext userContext, string contextProviderRegistrationId, EditCompleteType completeType);

        [OperationContract]
        ResultWithEvents EditCompleteWithEvents(AbstractUserContext userContext, string eventId, string contextProviderRegistrationId, EditCompleteType completeType);

        /// <summary>
        /// One completeType is applied to every id in editingContexts. This operation carries no
        /// forwarding attribute, unlike the single-context EditComplete.
        /// </summary>
        [OperationContract]
        void AllEditComplete(AbstractUserContext userContext, string[] editingContexts, EditCompleteType completeType);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        void Submit(AbstractUserContext userContext, string contextProviderRegistrationId);

        /// <summary>
        /// The explicit names keep the two CreateContextForProperty overloads distinct on the wire.
        /// Renaming either Name breaks callers.
        /// </summary>
        [OperationContract(Name = "CreateContextForProperty")]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        string CreateContextForProperty(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path);

        [OperationContract(Name = "CreateContextForPropertyWithIndex")]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        string CreateContextForPropertyWithIndex(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, int index);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        string AddValueAndCreateContext(AbstractUserContext userContext, string contextProviderRegistrationId, string[] path, string itemType);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(false)]
        ObjectEditorInformation GetObjectEditors(AbstractUserContext userContext, string contextProviderRegistrationId);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        void Cancel(AbstractUserContext userContext, string contextProviderRegistrationId);
        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        void CommitChanges(AbstractUserContext userContext, string contextProviderRegistrationId);
        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        bool CanCancel(AbstractUserContext userContext, string contextProviderRegistrationId);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        void SetPropertyValueFromContext(AbstractUserContext userContext, string contextProviderRegistrationId, string propertyContextId, string[] propertyPath, bool isList, int index);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        void SetPropertyValueByEditingContext(AbstractUserContext userContext, string contextProviderRegistrationId, string propertyContextId, string[] propertyPath, bool isList, int index);

        /// <summary>
        /// These operations start from a type name or entity id instead of an existing
        /// registration. They carry no forwarding attribute.
        /// </summary>
        [OperationContract]
        string CreateContextForType(AbstractUserContext userContext, string typeName);

        [OperationContract]
        string CreateContextForEntityClone(AbstractUserContext userContext, string entityId);
        [OperationContract]
        String CreateContextForEntity(AbstractUserContext userContext, string entityId);

        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        bool ContextHasObjectInProperty(AbstractUserContext userContext, string contextProviderRegistrationId, string[] propertyPath);

        /// <summary>
        /// We use this method to transfer the serialized data because we don't want to be dependent
        /// on the .net version used by the client, this way all the serialization and deserialization 
        /// will be performed on the server side so it will not matter what .net the client is using
        /// 
        /// This method will also set the value in the provider
        /// </summary>
        [OperationContract]
        [ForwardCallToContextProviderRegistrationOwner(true)]
        void SetSerailizedData(AbstractUserContext userContext, string contextProviderRegistrationId, string rootpath, string content);

        /// <summary>
        /// The suggestion-list operations take a list name and no registration id, so they are not
        /// bound to an editing session.
        /// </summary>
        [OperationContract]
        ContextProviderNode EditExistingSuggestionList(AbstractUserContext userContext, string listName, string propertyName, bool addPropertyToList);

        [OperationContract]
        void UnHookPropertyFromSuggestions(AbstractUserContext userContext, string listName, string propertyName);

        [OperationContract]
        void HookPropertyToSuggestions(AbstractUserContext userContext, string listName, string propertyName);

        [OperationContract]
        String[] GetAllSuggestionsListNames(AbstractUserContext userContext);

        [OperationContract]
        void AddValueToSuggestionList(AbstractUserContext userContext, string listName, string value, bool suggestToAddNewValue);

        /// <summary>
        /// Check if the context cache manager list can already manage this context
        /// </summary>
        /// <param name="contextProviderRegistrationId"></param>
        /// <returns></returns>
        [OperationContract]
        bool IsContextProviderCacheOwner(AbstractUserContext userContext, string contextProviderRegistrationId);

        /// <summary>
        /// Remove this context provider registration, if managed by the server
        /// </summary>
        /// <param name="contextProviderRegistrationId"></param>
        /// <returns></returns>
        [OperationContract]
        bool RemovContextProviderCacheOwner(AbstractUserContext userContext, string contextProviderRegistrationId);

        /// <summary>
        /// Get the context provider as ContextProviderRegistrationInfo
        /// this will be useful since we cant just serialize the context provider
        /// to te fron end.
        /// </summary>
        /// <param name="contextProviderRegistrationId"></param>
        /// <returns></returns>
        [OperationContract]
        ContextProviderRegistrationInfo GetContextProvider(AbstractUserContext userContext, string contextProviderRegistrationId);
    }
    #endregion 
    #region Context Provider

    public delegate void ContextProviderEventHandler(IContextProvider sender, ContextProviderEventArgs args);
    /// <summary>
    /// Values start at 1, so default(ContextProviderEventType), which is 0, matches no named
    /// member. The explicit numbers stay fixed if members are reordered.
    /// </summary>
    public enum ContextProviderEventType
    {
        Add = 1,
        Update = 2,
        Delete = 3,
    }

    public delegate void ContextProviderEditCompleteEventHandler(IContextProvider sender, ContextProviderEditCompleteEventArgs args);

    /// <summary>
    /// Use Context providers to gain a level of indirection and greater control over
    /// the active editing and data about an active form.  This is most useful 
    /// for Client Side Manager pages where the user wants to trigger events
    /// on the editing, but also any other time that the underlying data
    /// structure may vary (such as with a persisted property that may store
    /// an object of some generic definition though the active editing 
    /// object is a specific instance (ex: if the generic definition is a 
    /// 'StepStart' and the specific is "StepStartToEmail" which extends
    /// the StepStart.
    /// 
    /// ContextProviders are also ideal for highley asynchronous environments
    /// given the number of events they track - it allows for a very stateful
    /// editor environment with client side editors though it comes at the
    /// cost of additional overhead - which is why it's recommended only
    /// for the above specified situations.
    /// </summary>
    public interface IContextProvider
    {
        #region Control

        /// <summary>
        /// Cancel editing the context.
        /// </summary>
        void Cancel();
        /// <summary>
        /// Save the editing context
        /// </summary>
        void CommitChanges();
        /// <summary>
        /// checks if we can cancel the edits on this context
        /// </summary>
        /// <returns></returns>
        bool CanCancel();

        /// <summary>
        /// EditCompleteType.Saved is 0. Without the nullable wrapper, an unset value would read as
        /// Saved and could not be told apart from a real save.
        /// </summary>
        EditCompleteType? CompletedType { get; }

        /// <summary>
        /// Reset editing of the context.
        /// </summary>
        void Reset();
        /// <summary>
        /// When true, will reset automatically after editing has been completed.
        /// </summary>
        bool AutoReset { get; set; }

        String ContextID { get; set; }

        #endregion

        /// <summary>
        /// Retrieves the first level for the context.
        /// </summary>
        /// <returns></returns>
        ContextNode[] GetRootNodes();

        ContextNode[] GetChildrenNodes(string[] path);

        /// <summary>
        /// Returns the value for a given path.
        /// </summary>
        /// <param name="path">The path to retrieve.</param>
        /// <returns>The current value.</returns>
        object GetValue(string[] path);

        void SetValue(string[] path, object value);

        /// <summary>
        /// These index overloads address one item of the list found at path.
        /// </summary>
        object GetValue(string[] path, int index);
        void SetValue(string[] path, int index, object value);

        /// <summary>
        /// We use this method in order to add a value to our list objects so
        /// our system will know which type of list we're adding into
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        int AddValue(string[] path, string itemType);
        int InsertValue(string[] path, int index, string itemType);
        void RemoveValue(string[] path, int index);
        int MoveValueUp(string[] path, int index);
        int MoveValueDown(string[] path, int index);
        /// <summary>
        /// Both overloads are exposed by the service under separate operation names,
        /// GetInvalidReasons and GetInvalidReasonsForPath.
        /// </summary>
        ValidationIssue[] GetInvalidReasons();
        ValidationIssue[] GetInvalidReasons(string[] path);
        /// <summary>
        /// Marks the end of editing on the entire context. Use the CompleteType attribute 
        /// on the interface to define what different types of "completed" mean for a given context.
        /// </summary>
        /// <param name="completeType">The complete type to apply to this context</param>
        void EditComplete(EditCompleteType completeType);
        /// <summary>
        /// Marks the end of editing for a given property
        /// </summary>
        /// <param name="completeType"></param>
        /// <param name="path"></param>
        void EditComplete(EditCompleteType completeType, string[] path);
        /// <summary>
        /// Marks the end of editing for something in a collection of sub objects
        /// </summary>
        /// <param name="completeType"></param>
        /// <param name="path"></param>
        /// <param name="index"></param>
        void EditComplete(EditCompleteType completeType, string[] path, int index);

        event SimpleContextProviderEventHandler BeforeSubmit;
        void Submit();
        IContextProvider CreateContextForProperty(string[] path);
        IContextProvider CreateContextForProperty(string[] path, int index);
        IContextProvider AddValueAndCreateContext(string[] path, string itemType);
        IDictionary<string, object> GetEditorConfigurationValue(string[] path);
        T GetEditorConfigurationValue<T>(string[] path, string dataKey);
        object GetEditorConfigurationValue(string[] path, string dataKey);
        ObjectEditorInformation GetObjectEditors();
        bool IsAsync { get; }
        /// <summary>
        /// Called when the owner of this ctx tries to commit changes.
        /// This is supported to allow any owners to do some extra work on this ctx before committing changes (ex: it's 
        /// used to link up and commit child context providers created by the DO editors)
        /// </summary>
        event ContextProviderEditCompleteEventHandler BeforeEditComplete;
        event ContextProviderEditCompleteEventHandler AfterEditComplete;

        /// <summary>
        /// This event is fired whenever the value of this context changes. Used for templates and other time things that are based on context.
        /// There events are not fired if the value of the property is set through this object in anyway.
        /// </summary>
        event ContextProviderEventHandler NodeChanged;
        /// <summary>
        /// The parent of this context provider. This context provider is registered on the parent in OwnedContext.
        /// The settings for edit mode are also inherited from the parent.
        /// </summary>
        IContextProvider Parent { get; set; }
        /// <summary>
        /// The Context Providers that thit context provider own and are automatically linked in (ex. object editors)
        /// </summary>
        IContextProvider[] OwnedContexts { get; }
        /// <summary>
        /// By the Parent contract, a child provider is registered on its parent through
        /// OwnedContexts, so these calls keep that list in step.
        /// </summary>
        void AddOwnedContext(IContextProvider context);
        void RemoveOwnedContext(IContextProvider context);
        /// <summary>
        /// Called before EditComplete for any of the context providers
        /// that this one owns
        /// </summary>
        /// <param name="contextProvider">The owned context provider</param>
        /// <param name="command">The command about to be submitted</param>
        void OwnedContextValueChanged(IContextProvider contextProvider, IContextProviderCommand command);

        void RemoveCommand();
    }    
    public interface IContextProviderFactory
    {
        bool GetOrCreateContextProvider(String id, out IContextProvider contextProvider);
    }
    
    #endregion
    #region enums
    /// <summary>
    /// Saved is declared second but has value 0, so default(EditCompleteType) is Saved. An unset or
    /// missing value therefore means Saved, not Canceled.
    /// </summary>
    public enum EditCompleteType
    {
        /// <summary>
        /// Undo edits, and reset. 
        /// </summary>
        Canceled = 1,
        /// <summary>
        /// Save edits
        /// </summary>
        Saved = 0
    }
    /// <summary>
    /// Unspecified is 0 and so is the default. It is a separate member from None.
    /// </summary>
    [DataContract]
    public enum ContextPropertyNodeLabelPosition
    {
        [EnumMember]
        Unspecified,
        [EnumMember]
        Top,
        [EnumMember]
        Left,
        [EnumMember]
        None
    }
    /// <summary>
    /// Implicit values: Equals = 0, Above = 1, Below = -1. Their signs match the results of
    /// CompareTo.
    /// </summary>
    public enum ComparisonType
    {
        Equals, Above, Below = -1
    }
    #endregion
    #region special interfaces

    public interface IEntityTypeInfoProvider
    {
        EntityTypeInfo[] GetEntityTypeInfo();
    }

    public interface IDefaultValueProvider
    {
        object GetDefaultValue(object currentValue);
    }

    /// <summary>
    /// Internal, so only types in this assembly can implement it.
    /// </summary>
    internal interface IContextValueChangedAware
    {
        /// <summary>
        /// Called after the value of the context is changed
        /// </summary>
        void OnContextValueChanged();
    }

    public interface IObjectEditorSource
    {
        EditorInformation[] GetEditors();
    }
    #endregion
}
