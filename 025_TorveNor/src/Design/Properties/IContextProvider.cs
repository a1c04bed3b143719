/*
 * Defines the contract an editor uses to read and change an object tree, where each node is
 * addressed by a string-array path. Overloads that take an index address one item of a list at
 * that path. A caller walks nodes from GetRootNodes through GetChildrenNodes and reads or writes
 * values. It checks ValidationIssue arrays, closes edits with EditComplete as Saved or Canceled,
 * and may Submit. Events are exposed for before submit, before and after edit completion, and node
 * add, update or delete. CreateContextForProperty returns a nested provider for one property or
 * list item.
 */
namespace TorveNor.Design.Properties {
    public delegate void ContextProviderEditCompleteEventHandler(TorveNor.Design.Properties.IContextProvider sender, TorveNor.Design.Properties.ContextProviderEditCompleteEventArgs args);
    public delegate void ContextProviderEventHandler(TorveNor.Design.Properties.IContextProvider sender, TorveNor.Design.Properties.ContextProviderEventArgs args);
    /// <summary>
    /// Values start at 1, so a zero default value matches none of Add, Update or Delete.
    /// </summary>
    public enum ContextProviderEventType : int {
        Add = 1,
        Update = 2,
        Delete = 3,
    }
    public delegate void SimpleContextProviderEventHandler(TorveNor.Design.Properties.IContextProvider sender);
    /// <summary>
    /// Saved is 0, so an unset EditCompleteType equals Saved.
    /// </summary>
    public enum EditCompleteType : int {
        Saved = 0,
        Canceled = 1,
    }
    public interface IContextProvider {
        string ContextID { get; set; }
        TorveNor.Design.Properties.ContextNode[] GetRootNodes();
        TorveNor.Design.Properties.ContextNode[] GetChildrenNodes(string[] path);
        object GetValue(string[] path);
        void SetValue(string[] path, object value);
        /// <summary>
        /// Index overloads of GetValue and SetValue read or write one item of the list found at
        /// path.
        /// </summary>
        object GetValue(string[] path, int index);
        void SetValue(string[] path, int index, object value);
        int AddValue(string[] path, string itemType);
        int InsertValue(string[] path, int index, string itemType);
        void RemoveValue(string[] path, int index);
        int MoveValueUp(string[] path, int index);
        int MoveValueDown(string[] path, int index);
        TorveNor.Design.Properties.ValidationIssue[] GetInvalidReasons();
        TorveNor.Design.Properties.ValidationIssue[] GetInvalidReasons(string[] path);
        void EditComplete(TorveNor.Design.Properties.EditCompleteType completeType);
        void EditComplete(TorveNor.Design.Properties.EditCompleteType completeType, string[] path);
        void EditComplete(TorveNor.Design.Properties.EditCompleteType completeType, string[] path, int index);
        event TorveNor.Design.Properties.SimpleContextProviderEventHandler BeforeSubmit;
        void Submit();
        TorveNor.Design.Properties.IContextProvider CreateContextForProperty(string[] path);
        TorveNor.Design.Properties.IContextProvider CreateContextForProperty(string[] path, int index);
        TorveNor.Design.Properties.IContextProvider AddValueAndCreateContext(string[] path, string itemType);
        /// <summary>
        /// Editor configuration can be read in three ways: the whole dictionary for a path, or one
        /// entry by dataKey, either typed as T or as object.
        /// </summary>
        System.Collections.Generic.IDictionary<string, object> GetEditorConfigurationValue(string[] path);
        T GetEditorConfigurationValue<T>(string[] path, string dataKey);
        object GetEditorConfigurationValue(string[] path, string dataKey);
        TorveNor.Design.Properties.ObjectEditorInformation GetObjectEditors();
        bool IsAsync { get; }
        event TorveNor.Design.Properties.ContextProviderEditCompleteEventHandler BeforeEditComplete;
        event TorveNor.Design.Properties.ContextProviderEditCompleteEventHandler AfterEditComplete;
        event TorveNor.Design.Properties.ContextProviderEventHandler NodeChanged;
        void Cancel();
        void CommitChanges();
        bool CanCancel();
    }
}
