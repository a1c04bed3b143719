/*
 * Wraps an IContextProvider that is built only when first needed and then forwards most interface
 * calls to it. EnsureProvider creates the inner provider once through the virtual CreateProvider,
 * caches it, and subscribes to its four events. Those events are raised again with this wrapper as
 * sender. The base class builds the provider from a parameterless delegate; the generic subclasses
 * store one to three arguments and override CreateProvider to pass them in. Parent, AutoReset and
 * the list of owned contexts are kept on the wrapper itself and never forwarded, and ContextID is
 * either local or forwarded depending on hasOwnId.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties.Internal.Commands;

namespace TorveNor.Design.Properties
{

    public class LateBindContextProvider : IContextProvider
    {
        /// <summary>
        /// Stays null when a generic subclass uses the protected constructor, so those subclasses
        /// must override CreateProvider.
        /// </summary>
        private Func<IContextProvider> providerCreator;
        /// <summary>
        /// Null until the first successful EnsureProvider; after that it is never replaced, so
        /// every forwarded call reaches the same instance.
        /// </summary>
        private IContextProvider provider;
        /// <summary>
        /// Read and written only when hasOwnId is true; each wrapper starts with its own new GUID
        /// string.
        /// </summary>
        private string contextId = Guid.NewGuid().ToString();
        private bool hasOwnId = false;

        /// <summary>
        /// Allocated on the first AddOwnedContext, so it is null until then.
        /// </summary>
        List<IContextProvider> ownedContexts;

        /// <summary>
        /// A null delegate is rejected here, at construction, rather than on first use.
        /// </summary>
        public LateBindContextProvider(Func<IContextProvider> providerCreator, bool hasOwnId = false)
        {
            if (providerCreator == null)
            {
                throw new ArgumentNullException("provider");
            }

            this.providerCreator = providerCreator;

            this.hasOwnId = hasOwnId;
        }

        // For LateBindContextProvider<T> so it is able to have constructor with parameters
        protected LateBindContextProvider()
        {
        }

        /// <summary>
        /// Every forwarding member calls this first. The early return makes repeated calls cheap
        /// and means the event handlers below are attached only once.
        /// </summary>
        private void EnsureProvider()
        {
            if (provider != null)
            {
                return;
            }

            provider = CreateProvider();

            // The null result has already been stored, so provider is still null and the next call
            // runs the creator again.
            if (provider == null)
            {
                throw new InvalidOperationException("Context provider creator returned null.");
            }

            // Handlers are attached only after a non-null provider exists, so they are never
            // attached to a null reference.
            provider.BeforeEditComplete += this.OnBeforeEditComplete;
            provider.NodeChanged += this.OnNodeChanged;
            provider.AfterEditComplete += this.OnAfterEditComplete;
            provider.BeforeSubmit += this.OnBeforeSubmit;
        }

        /// <summary>
        /// Overridden by the generic subclasses, which supply their stored arguments instead of
        /// using this delegate.
        /// </summary>
        protected virtual IContextProvider CreateProvider()
        {
            if (providerCreator == null)
            {
                throw new InvalidOperationException("Context provider creator not found.");
            }

            return providerCreator.Invoke();
        }

        public event ContextProviderEditCompleteEventHandler AfterEditComplete;

        public event ContextProviderEditCompleteEventHandler BeforeEditComplete;

        public event ContextProviderEventHandler NodeChanged;

        public event SimpleContextProviderEventHandler BeforeSubmit;

        /// <summary>
        /// This does not create the inner provider. Every editing member calls EnsureProvider, so a
        /// null provider means no edit has reached one and there is nothing to cancel.
        /// CommitChanges below follows the same rule.
        /// </summary>
        public void Cancel()
        {
            if(provider != null)
                provider.Cancel();
        }

        public void CommitChanges()
        {
            if (provider != null)
                provider.CommitChanges();
        }

        /// <summary>
        /// Unlike Cancel, this forces the inner provider to be created so that it can answer.
        /// </summary>
        public bool CanCancel()
        {
            EnsureProvider();

            return provider.CanCancel();
        }

        /// <summary>
        /// The inner provider's sender is replaced with this wrapper, so subscribers only ever see
        /// the object they subscribed to. The other three handlers do the same.
        /// </summary>
        private void OnBeforeEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (BeforeEditComplete != null)
            {
                BeforeEditComplete(this, args);
            }
        }

        private void OnNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            if (NodeChanged != null)
            {
                NodeChanged(this, args);
            }
        }

        private void OnAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (AfterEditComplete != null)
            {
                AfterEditComplete(this, args);
            }
        }

        private void OnBeforeSubmit(IContextProvider sender)
        {
            if (BeforeSubmit != null)
            {
                BeforeSubmit(this);
            }
        }

        public int AddValue(string[] path, string itemType)
        {
            EnsureProvider();

            return provider.AddValue(path, itemType);
        }

        public int InsertValue(string[] path, int index, string itemType)
        {
            EnsureProvider();

            return provider.InsertValue( path,  index,  itemType);
        }

        public IContextProvider AddValueAndCreateContext(string[] path, string itemType)
        {
            EnsureProvider();

            return provider.AddValueAndCreateContext(path, itemType);
        }

        public void RemoveCommand()
        {
            EnsureProvider();

            provider.RemoveCommand();
        }

        /// <summary>
        /// With hasOwnId the id never touches the inner provider, so reading or setting it does not
        /// force creation. Otherwise both get and set create the provider and use its id.
        /// </summary>
        public string ContextID
        {
            get
            {
                if(hasOwnId)
                    return contextId;
                else 
                {
                    EnsureProvider();

                    return provider.ContextID;
                }
            }
            set
            {
                if(hasOwnId)
                    contextId = value;
                else
                {
                    EnsureProvider();

                    provider.ContextID = value;
                }
            }
        }

        public IContextProvider CreateContextForProperty(string[] path, int index)
        {
            EnsureProvider();

            return provider.CreateContextForProperty(path, index);
        }

        public IContextProvider CreateContextForProperty(string[] path)
        {
            EnsureProvider();

            return provider.CreateContextForProperty(path);
        }

        public void EditComplete(EditCompleteType completeType, string[] path, int index)
        {
            EnsureProvider();

            provider.EditComplete(completeType, path, index);
        }

        public void EditComplete(EditCompleteType completeType, string[] path)
        {
            EnsureProvider();

            provider.EditComplete(completeType, path);
        }

        public void EditComplete(EditCompleteType completeType)
        {
            EnsureProvider();

            provider.EditComplete(completeType);
        }

        public void Submit()
        {
            EnsureProvider();

            provider.Submit();
        }

        public ContextNode[] GetChildrenNodes(string[] path)
        {
            EnsureProvider();

            return provider.GetChildrenNodes(path);
        }

        public object GetEditorConfigurationValue(string[] path, string dataKey)
        {
            EnsureProvider();

            return provider.GetEditorConfigurationValue(path, dataKey);
        }

        public T GetEditorConfigurationValue<T>(string[] path, string dataKey)
        {
            EnsureProvider();

            return provider.GetEditorConfigurationValue<T>(path, dataKey);
        }

        public IDictionary<string, object> GetEditorConfigurationValue(string[] path)
        {
            EnsureProvider();

            return provider.GetEditorConfigurationValue(path);
        }

        public ValidationIssue[] GetInvalidReasons(string[] path)
        {
            EnsureProvider();

            return provider.GetInvalidReasons(path);
        }

        public ValidationIssue[] GetInvalidReasons()
        {
            EnsureProvider();

            return provider.GetInvalidReasons();
        }

        public ObjectEditorInformation GetObjectEditors()
        {
            EnsureProvider();

            return provider.GetObjectEditors();
        }

        public ContextNode[] GetRootNodes()
        {
            EnsureProvider();

            return provider.GetRootNodes();
        }

        public object GetValue(string[] path, int index)
        {
            EnsureProvider();

            return provider.GetValue(path, index);
        }

        public object GetValue(string[] path)
        {
            EnsureProvider();

            return provider.GetValue(path);
        }

        public bool IsAsync
        {
            get
            { 
                EnsureProvider();

                return provider.IsAsync;
            }
        }

        /// <summary>
        /// Always null here; the inner provider's value is not consulted.
        /// </summary>
        public EditCompleteType? CompletedType { get { return null; } }

        public void Reset()
        {
        }

        public bool AutoReset { get; set; }

        /// <summary>
        /// Passes the notification up the Parent chain; when Parent is null it stops silently.
        /// </summary>
        public virtual void OwnedContextValueChanged(IContextProvider contextProvider, IContextProviderCommand command)
        {
            if(Parent != null)
                Parent.OwnedContextValueChanged(contextProvider, command);
        }

        public IContextProvider Parent { get; set; }

        /// <summary>
        /// Returns null, not an empty array, before anything has been added. After that it returns
        /// a copy of the list, so changing the array does not change the owned contexts.
        /// </summary>
        public virtual IContextProvider[] OwnedContexts
        {
            get
            {
                if(ownedContexts == null)
                    return null;

                return ownedContexts.ToArray();
            }
        }

        /// <summary>
        /// No duplicate check: adding the same context twice lists it twice.
        /// </summary>
        public void AddOwnedContext(IContextProvider context)
        {
            if(ownedContexts == null)
                ownedContexts = new List<IContextProvider>();

            ownedContexts.Add(context);

        }

        /// <summary>
        /// List.Remove takes out only the first matching entry, so a context added twice stays
        /// listed once; nothing happens if none was ever added.
        /// </summary>
        public void RemoveOwnedContext(IContextProvider context)
        {
            if(ownedContexts == null)
                return;
            
            ownedContexts.Remove(context);
        }

        public int MoveValueDown(string[] path, int index)
        {
            EnsureProvider();

            return provider.MoveValueDown(path, index);
        }

        public int MoveValueUp(string[] path, int index)
        {
            EnsureProvider();

            return provider.MoveValueUp(path, index);
        }

        public void RemoveValue(string[] path, int index)
        {
            EnsureProvider();

            provider.RemoveValue(path, index);
        }

        public void SetValue(string[] path, int index, object value)
        {
            EnsureProvider();

            provider.SetValue(path, index, value);
        }

        public void SetValue(string[] path, object value)
        {
            EnsureProvider();

            provider.SetValue(path, value);
        }
    }

    /// <summary>
    /// Uses the protected base constructor, so the base delegate stays null and CreateProvider
    /// below is the only way the provider gets built. The argument is held from construction until
    /// the first member call that needs the provider.
    /// </summary>
    public sealed class LateBindContextProvider<T> : LateBindContextProvider
    {
        private Func<T, IContextProvider> providerCreator;
        private T param;

        public LateBindContextProvider(Func<T, IContextProvider> providerCreator, T param)
        {
            if (providerCreator == null)
            {
                throw new ArgumentNullException("providerCreator");
            }

            this.providerCreator = providerCreator;
            this.param = param;
        }

        /// <summary>
        /// Called at most once per successful creation, by EnsureProvider; it passes the stored
        /// argument to the delegate.
        /// </summary>
        protected override IContextProvider CreateProvider()
        {
            if (providerCreator == null)
            {
                throw new InvalidOperationException("Context provider creator not found.");
            }

            return providerCreator.Invoke(param);
        }
    }

    /// <summary>
    /// Same deferred creation as the one-argument form, with two stored arguments passed in order.
    /// </summary>
    public sealed class LateBindContextProvider<T1, T2> : LateBindContextProvider
    {
        private Func<T1, T2, IContextProvider> providerCreator;
        private T1 param1;
        private T2 param2;

        public LateBindContextProvider(Func<T1, T2, IContextProvider> providerCreator, T1 param1, T2 param2)
        {
            if (providerCreator == null)
            {
                throw new ArgumentNullException("providerCreator");
            }

            this.providerCreator = providerCreator;
            this.param1 = param1;
            this.param2 = param2;
        }

        protected override IContextProvider CreateProvider()
        {
            if (providerCreator == null)
            {
                throw new InvalidOperationException("Context provider creator not found.");
            }

            return providerCreator.Invoke(param1, param2);
        }
    }

    /// <summary>
    /// Same deferred creation with three stored arguments, passed as param1, param2, param3.
    /// </summary>
    public sealed class LateBindContextProvider<T1, T2, T3> : LateBindContextProvider
    {
        private Func<T1, T2, T3, IContextProvider> providerCreator;
        private T1 param1;
        private T2 param2;
        private T3 param3;

        public LateBindContextProvider(Func<T1, T2, T3, IContextProvider> providerCreator, T1 param1, T2 param2, T3 param3)
        {
            if (providerCreator == null)
            {
                throw new ArgumentNullException("providerCreator");
            }

            this.providerCreator = providerCreator;
            this.param1 = param1;
            this.param2 = param2;
            this.param3 = param3;
        }

        protected override IContextProvider CreateProvider()
        {
            if (providerCreator == null)
            {
                throw new InvalidOperationException("Context provider creator not found.");
            }

            return providerCreator.Invoke(param1, param2, param3);
        }
    }
}
