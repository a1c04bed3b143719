using System.Collections.Generic;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// A node is addressed by a string array path through the tree from GetRootNodes and
    /// GetChildrenNodes. The overloads that take an int address one item of a list value.
    /// </summary>
    public interface IContextProvider 
    {
        string ContextID { get; set; }  // This is the reference id of the object you are editing

        #region Structure queries
        // 0th index is the root
        ContextNode[] GetRootNodes();
        ContextNode[] GetChildrenNodes(string[] path);
        #endregion

        #region Retrieving the actual values queries
        
        object GetValue(string[] path);
        void SetValue(string[] path, object value);
        object GetValue(string[] path, int index);
        void SetValue(string[] path, int index, object value);
        int AddValue(string[] path, string itemType);
        int InsertValue(string[] path, int index, string itemType);
        void RemoveValue(string[] path, int index);
        /// <summary>
        /// This returns the item's new index, as MoveValueDown does, so callers should keep the
        /// returned index.
        /// </summary>
        int MoveValueUp(string[] path, int index);
        // Returns new index for value
        int MoveValueDown(string[] path, int index);
        #endregion

        #region Validation queries
        // These checks why the current state is invalid.  Some cases, the context has nodes that are
        // valid/invalid and the needs to be queried individually.  Before submission, it's expected that
        // the context provider will have all of its invalid reasons correctly filled out.

        ValidationIssue[] GetInvalidReasons();
        ValidationIssue[] GetInvalidReasons(string[] path);
        #endregion

        // Validate the context and commit the data.  
        // Will throw an exception if there are validation problems
        void EditComplete(EditCompleteType completeType);
        void EditComplete(EditCompleteType completeType, string[] path);
        void EditComplete(EditCompleteType completeType, string[] path, int index);

        #region Sub-context branching queries
        event SimpleContextProviderEventHandler BeforeSubmit;
        void Submit();
        /// <summary>
        /// This returns a separate provider for one property, so a nested editor can edit and
        /// complete that property on its own.
        /// </summary>
        IContextProvider CreateContextForProperty(string[] path);
        IContextProvider CreateContextForProperty(string[] path, int index);
        IContextProvider AddValueAndCreateContext(string[] path, string itemType);
        #endregion

        IDictionary<string, object> GetEditorConfigurationValue(string[] path);
        T GetEditorConfigurationValue<T>(string[] path, string dataKey);
        object GetEditorConfigurationValue(string[] path, string dataKey);


        ObjectEditorInformation GetObjectEditors();

        bool IsAsync { get; }

        event ContextProviderEditCompleteEventHandler BeforeEditComplete;
        event ContextProviderEditCompleteEventHandler AfterEditComplete;
        event ContextProviderEventHandler NodeChanged;

        void Cancel();
        void CommitChanges();
        /// <summary>
        /// Check this before calling Cancel.
        /// </summary>
        bool CanCancel();
    }

    public delegate void SimpleContextProviderEventHandler(IContextProvider sender);
}
