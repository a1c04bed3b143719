/*
 * Wraps another IContextProvider and forwards nearly every call to it, re-raising the inner
 * provider's edit, node and submit events with the wrapper as sender. Every child context it hands
 * out is itself wrapped. The child wrapper is recorded in childProviders under the inner child,
 * and its SomethingChanged bubbles up to this wrapper. A child is dropped from that map when its
 * AfterEditComplete fires. Move, remove and set calls raise SomethingChanged after delegating.
 * Disposal unhooks the remaining children, cancels them unless EditComplete(completeType) reached
 * this wrapper, disposes them and the inner provider, and then clears innerProvider.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    /// <summary>
    /// This is an IContextProvider that basically does nothing. 
    /// It is designed to be a wrapper for another context provider for custom Editor-criiteria UIs
    /// </summary>
    public sealed class PassthroughContextProvider : IContextProvider, IDisposable
    {
        /// <summary>
        /// Keyed by the unwrapped child provider, so OnChildProviderCompleted must unwrap its
        /// sender before looking it up.
        /// </summary>
        private Dictionary<IContextProvider, PassthroughContextProvider> childProviders = new Dictionary<IContextProvider, PassthroughContextProvider>();

        private IContextProvider innerProvider = null;

        public PassthroughContextProvider(IContextProvider innerProvider)
        {
            if (innerProvider == null)
                throw new ArgumentNullException("innerProvider");
            this.innerProvider = innerProvider;
            // Each handler re-raises with this as sender, so listeners only ever see the wrapper,
            // never the inner provider.
            this.innerProvider.BeforeEditComplete += OnBeforeEditComplete;
            this.innerProvider.NodeChanged += OnNodeChanged;
            this.innerProvider.AfterEditComplete += OnAfterEditComplete;
            this.innerProvider.BeforeSubmit += OnBeforeSubmit;
            childProviders = new Dictionary<IContextProvider, PassthroughContextProvider>();
        }

        /// <summary>
        /// Raised after a mutating call on this wrapper or on any child wrapper still in
        /// childProviders, so one listener on the root hears changes at every nesting depth.
        /// </summary>
        public event EventHandler SomethingChanged;

        public IContextProvider WrappedContextProvider
        {
            get
            {
                return innerProvider;
            }
        }

        private void OnSomethingChanged()
        {
            if (SomethingChanged != null)
                SomethingChanged(this, EventArgs.Empty);
        }
        private void OnSomethingChangedInChildProvider(Object sender, EventArgs args)
        {
            OnSomethingChanged();
        }

        private void OnChildProviderCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            PassthroughContextProvider wrapper = sender as PassthroughContextProvider;
            // The sender is normally the child wrapper, because OnAfterEditComplete passes this;
            // e.g. wrapper W around inner C is stored as childProviders[C] = W, so C is the key
            // that must be used.
            IContextProvider key = wrapper != null ? wrapper.WrappedContextProvider : sender;
            if (key != null && childProviders.ContainsKey(key))
            {
                PassthroughContextProvider provider = childProviders[key];
                // Unhooking stops a finished child from reporting to this parent, and removing it
                // means Dispose will neither cancel nor dispose it.
                provider.AfterEditComplete -= OnChildProviderCompleted;
                provider.SomethingChanged -= OnSomethingChangedInChildProvider;
                childProviders.Remove(key);
            }
        }

        private IContextProvider WrapContext(IContextProvider provider)
        {
            if (provider == null)
                return null;

            PassthroughContextProvider wrap = new PassthroughContextProvider(provider);
            wrap.SomethingChanged += OnSomethingChangedInChildProvider;
            wrap.AfterEditComplete += OnChildProviderCompleted;
            // Assigning through the indexer means wrapping the same inner provider twice replaces
            // the recorded wrapper instead of throwing.
            childProviders[provider] = wrap;
            return wrap;
        }


        public event ContextProviderEditCompleteEventHandler AfterEditComplete;
        public event ContextProviderEditCompleteEventHandler BeforeEditComplete;
        public event ContextProviderEventHandler NodeChanged;
        public event SimpleContextProviderEventHandler BeforeSubmit;

        private void OnBeforeEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (BeforeEditComplete != null)
                BeforeEditComplete(this, args);
        }
        private void OnNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            if (NodeChanged != null)
                NodeChanged(this, args);
        }
        private void OnAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (AfterEditComplete != null)
                AfterEditComplete(this, args);
        }

        private void OnBeforeSubmit(IContextProvider sender)
        {
            if (BeforeSubmit != null)
                BeforeSubmit(this);
        }


        public int AddValue(String[] path, String itemType)
        {
            return innerProvider.AddValue(path, itemType);
        }
        public int InsertValue(String[] path, int index, String itemType)
        {
            return innerProvider.InsertValue(path, index, itemType);
        }
        public IContextProvider AddValueAndCreateContext(String[] path, String itemType)
        {
            IContextProvider provider = innerProvider.AddValueAndCreateContext(path, itemType);
            // The caller receives the wrapper rather than the inner context, so its later edits
            // surface here as SomethingChanged.
            return WrapContext(provider);
        }
        public String ContextID
        {
            get
            {
                return innerProvider.ContextID;
            }
            set
            {
                innerProvider.ContextID = value;
            }
        }
        public IContextProvider CreateContextForProperty(String[] path, int index)
        {
            IContextProvider provider = innerProvider.CreateContextForProperty(path, index);
            return WrapContext(provider);
        }
        public IContextProvider CreateContextForProperty(String[] path)
        {
            IContextProvider provider = innerProvider.CreateContextForProperty(path);
            return WrapContext(provider);
        }

        /// <summary>
        /// Set only by the single-argument EditComplete; Dispose treats null as an edit that never
        /// finished and cancels the children.
        /// </summary>
        private EditCompleteType? editComplete = null;

        public void EditComplete(EditCompleteType completeType, String[] path, int index)
        {
            if (innerProvider != null)
                innerProvider.EditComplete(completeType, path, index);
        }
        public void EditComplete(EditCompleteType completeType, String[] path)
        {
            if (innerProvider != null)
                innerProvider.EditComplete(completeType, path);
        }
        public void EditComplete(EditCompleteType completeType)
        {
            // Only this overload records the type, so the path-based overloads do not stop Dispose
            // from canceling children.
            editComplete = completeType;
            if (innerProvider != null)
                innerProvider.EditComplete(completeType);
        }
        public void Submit()
        {
            if (innerProvider != null)
                innerProvider.Submit();
        }
        public ContextNode[] GetChildrenNodes(String[] path)
        {
            // The null fallbacks cover use after Dispose, which clears innerProvider.
            return innerProvider != null ? innerProvider.GetChildrenNodes(path) : new ContextNode[0];
        }
        public object GetEditorConfigurationValue(string[] path, string dataKey)
        {
            return innerProvider != null ? innerProvider.GetEditorConfigurationValue(path, dataKey) : null;
        }
        public T GetEditorConfigurationValue<T>(string[] path, string dataKey)
        {
            return innerProvider == null ? default(T) : innerProvider.GetEditorConfigurationValue<T>(path, dataKey);
        }
        public IDictionary<string, object> GetEditorConfigurationValue(string[] path)
        {
            return innerProvider != null ? innerProvider.GetEditorConfigurationValue(path) : new Dictionary<string, object>();
        }
        public ValidationIssue[] GetInvalidReasons(String[] path)
        {
            return innerProvider != null ? innerProvider.GetInvalidReasons(path) : new ValidationIssue[0];
        }
        public ValidationIssue[] GetInvalidReasons()
        {
            return innerProvider != null ? innerProvider.GetInvalidReasons() : new ValidationIssue[0];
        }
        public ObjectEditorInformation GetObjectEditors()
        {
            return innerProvider != null ? innerProvider.GetObjectEditors() : null;
        }

        public ContextNode[] GetRootNodes()
        {
            return innerProvider != null ? innerProvider.GetRootNodes() : new ContextNode[0];
        }
        public Object GetValue(String[] path, int index)
        {
            return innerProvider != null ? innerProvider.GetValue(path, index) : null;
        }
        public Object GetValue(String[] path)
        {
            return innerProvider != null ? innerProvider.GetValue(path) : null;
        }
        public bool IsAsync
        {
            get { return innerProvider != null ? innerProvider.IsAsync : false; }
        }

        public int MoveValueDown(String[] path, int index)
        {
            // The inner call runs first, so listeners read the updated order; if it throws, no
            // change is announced.
            var ret = innerProvider.MoveValueDown(path, index);
            OnSomethingChanged();
            return ret;
        }

        public int MoveValueUp(String[] path, int index)
        {
            var ret = innerProvider.MoveValueUp(path, index);
            OnSomethingChanged();
            return ret;
        }

        public void RemoveValue(String[] path, int index)
        {
            innerProvider.RemoveValue(path, index);
            OnSomethingChanged();
        }
        public void SetValue(String[] path, int index, object value)
        {
            innerProvider.SetValue(path, index, value);
            OnSomethingChanged();
        }
        public void SetValue(String[] path, object value)
        {
            innerProvider.SetValue(path, value);
            OnSomethingChanged();
        }


        private bool isDisposed;

        /// <summary>
        /// Disposes of this object.
        /// </summary>
        public void Dispose(bool disposing)
        {
            // A second call does nothing, so the children and the inner provider are disposed at
            // most once.
            if (isDisposed)
                return;

            // On the finalizer path nothing is released, and isDisposed stays false.
            if (!disposing)
                return;

            if (childProviders != null)
            {
                // The handlers are unhooked before the children are canceled. If a cancel raised
                // AfterEditComplete through a wrapper, OnChildProviderCompleted would otherwise
                // remove entries from the dictionary being enumerated.
                foreach (var provider in childProviders.Values)
                {
                    provider.SomethingChanged -= OnSomethingChangedInChildProvider;
                    provider.AfterEditComplete -= OnChildProviderCompleted;
                }
                foreach (var context in childProviders.Keys)
                {
                    if (context != null)
                    {
                        // Children are canceled only when this wrapper itself never received
                        // EditComplete(completeType).
                        if (editComplete == null)
                            context.EditComplete(EditCompleteType.Canceled);
                        if (context is IDisposable)
                            ((IDisposable)context).Dispose();
                    }
                }
                childProviders.Clear();
                // Later null checks on childProviders then skip child handling.
                childProviders = null;
            }
            if (innerProvider != null )
            {
                if (innerProvider is IDisposable)
                    ((IDisposable)innerProvider).Dispose();

                // Members guarded by a null check afterwards return their empty defaults or do
                // nothing.
                innerProvider = null;
                
            }

            isDisposed = true;
        }

        /// <summary>
        /// Disposes of this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer would only call Dispose(false), which does nothing, so it is
            // suppressed after explicit disposal.
            GC.SuppressFinalize(this);
        }

        ~PassthroughContextProvider()
        {
            Dispose(false);
        }

        public void Cancel()
        {
            if (innerProvider != null)
                innerProvider.Cancel();
        }

        public void CommitChanges()
        {
            if (innerProvider != null)
                innerProvider.CommitChanges();
        }


        public bool CanCancel()
        {
            return innerProvider != null && innerProvider.CanCancel();
        }

        public EditCompleteType? CompletedType
        {
            // This reads the inner provider's state, not the editComplete field recorded on this
            // wrapper.
            get { return innerProvider == null ? null : innerProvider.CompletedType; }
        }

        public void Reset()
        {
            if (innerProvider != null)
                innerProvider.Reset();
        }

        public bool AutoReset
        {
            get { return innerProvider != null && innerProvider.AutoReset; }
            set { if (innerProvider != null) innerProvider.AutoReset = value; }
        }

        public IContextProvider Parent
        {
            get { return innerProvider == null ? null : innerProvider.Parent; }
            set { if (innerProvider != null) innerProvider.Parent = value; }
        }

        public IContextProvider[] OwnedContexts
        {
            get { return innerProvider == null ? new IContextProvider[0] : innerProvider.OwnedContexts; }
        }

        /// <summary>
        /// Owned-context bookkeeping lives only in the inner provider; the wrapper keeps no copy.
        /// </summary>
        public void AddOwnedContext(IContextProvider context)
        {
            if (innerProvider != null)
                innerProvider.AddOwnedContext(context);
        }

        public void RemoveOwnedContext(IContextProvider context)
        {
            if (innerProvider != null)
                innerProvider.RemoveOwnedContext(context);
        }

        public void OwnedContextValueChanged(IContextProvider contextProvider, TorveNor.Design.Properties.Internal.Commands.IContextProviderCommand command)
        {
            if (innerProvider != null)
                innerProvider.OwnedContextValueChanged(contextProvider, command);
        }

        /// <summary>
        /// Like the other forwarding members, this does nothing once Dispose has cleared
        /// innerProvider.
        /// </summary>
        public void RemoveCommand()
        {
            if (innerProvider != null)
                innerProvider.RemoveCommand();
        }
    }

}
