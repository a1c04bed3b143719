/*
 * Keeps a client-side copy of a server context's node tree, answering reads from that copy and
 * sending writes and list edits to the shared ContextProviderService. GetRootNodes loads the tree
 * once, off the UI thread. After that, notifications on a private notification bus patch the tree
 * and raise NodeChanged on the UI thread. Most writes go through ExecuteAsync, which runs them
 * inline off the UI thread or on a worker when called from it. EditComplete ends editing; from
 * then on incoming notifications are dropped until Reset. A nested KeepAliveProxy pings the server
 * every two minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.SL;
using System.Threading;
using NorbeTix.UI.Controls;
using System.Windows;
using NorbeTix.UI.LocalServices;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorveNor.Utilities.Messaging;

namespace NorbeTix.UI.Core
{
    /// <summary>
    /// <para>This is the remote (client-side) context provider. It's used when pointed at a local, running Dranofen.</para>
    /// </summary>
    public class RemoteContextProvider : IContextProvider, IDisposable
    {
        #region Private Members

        /// <summary>
        /// Server-side id passed to every service call; also the key used for ClientEventsHandler
        /// registration and for UnRegister in Dispose.
        /// </summary>
        private String contextId;
        /// <summary>
        /// A fresh GUID per instance that names this provider's private notification bus; Dispose
        /// removes that bus and empties the field.
        /// </summary>
        private String localBusId;
        /// <summary>
        /// Id returned by AddListener, needed later to detach ReceiveServerNotification; emptied
        /// after removal.
        /// </summary>
        private String notificationListenerId;

        // These are only ever written once, so the volatile modifier will sync them between the threadpool thread and the UI thread.
        private volatile ContextProviderNode root = null;
        /// <summary>
        /// Issues from the initial snapshot or from the latest handled notification;
        /// GetInvalidReasons returns these when the array is non-empty.
        /// </summary>
        private volatile ValidationIssue[] globalIssues = null;

        /// <summary>
        /// When true, a Saved completion is sent to the service as Submit instead of EditComplete.
        /// </summary>
        private bool persistent;
        private bool isDisposed = false;
        
        // This is the KeepAliveProxy instance.
        private KeepAliveProxy keepAliveProxy = null;

        // We have a global static service client.
        private readonly static ContextProviderService service = ContextProviderService.Instance;

        /// <summary>
        /// GetRootNodes waits on this; the load action sets it in a finally block, so the wait is
        /// released even if the snapshot call throws.
        /// </summary>
        private readonly AutoResetEvent rootNodesEvent = new AutoResetEvent(false);

        /// <summary>
        /// One log shared by every instance.
        /// </summary>
        private static Log log = new Log("client context events");

        /// <summary>
        /// Null until CanCancel has answered once; Reset clears it so the next call asks again.
        /// </summary>
        private Boolean? canCancelCache = null;

        /// <summary>
        /// Null while editing. EditComplete sets it once, and while it is set,
        /// ReceiveServerNotification ignores notifications and later EditComplete calls return
        /// early.
        /// </summary>
        private EditCompleteType? completeType = null;

        /// <summary>
        /// Result of GetObjectEditors, which may be null.
        /// </summary>
        private ObjectEditorInformation cachedObjectEditors = null;
        /// <summary>
        /// Kept apart from cachedObjectEditors so that a null result also counts as cached and the
        /// service is not asked again.
        /// </summary>
        private bool getObjectEditorsInvoked = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Wires the provider up in three steps: listen on a new private bus, register the context
        /// id with that bus id, then start the keep-alive timer.
        /// </summary>
        public RemoteContextProvider(String contextId, Boolean persistent = false)
        {
            this.persistent = persistent;
            this.contextId = contextId;

            // Hook notification bus
            this.notificationListenerId = NotificationBusRepository.GetBus(this.localBusId = Guid.NewGuid().ToString()).AddListener<ContextProviderNodeChangedNotification>(this.ReceiveServerNotification, MessageThreadOption.BackgroundThread);

            // Passes the context id and the bus id together; Dispose undoes this with UnRegister
            // by context id alone.
            ClientEventsHandler.Register(this.contextId, this.localBusId);

            // Create the keep alive proxy instance.
            this.keepAliveProxy = new KeepAliveProxy(this);
        }

        /// <summary>
        /// The null check covers the time after Dispose, which drops the proxy.
        /// </summary>
        private void ResetKeepAliveTimer()
        {
            // Called after each threaded ExecuteAsync action, so keep-alive pings only fire after
            // two idle minutes.
            if (this.keepAliveProxy != null) this.keepAliveProxy.ResetKeepAliveTimer();
        }

        /// <summary>
        /// Used once editing completes, so no further keep-alive calls reach the server.
        /// </summary>
        private void StopKeepAliveTimer()
        {
            if (this.keepAliveProxy != null) this.keepAliveProxy.StopKeepAliveTimer();
        }

        /// <summary>
        /// Returns at once when already disposed or when reached from the finalizer (disposing
        /// false), so all teardown happens only on an explicit Dispose. Order: stop the timer,
        /// unregister, detach the listener, then remove the bus the listener lived on.
        /// </summary>
        public void Dispose(Boolean disposing)
        {
            if (this.isDisposed) return;
            if (!disposing) return;

            if (this.keepAliveProxy != null)
            {
                this.keepAliveProxy.Dispose();
                this.keepAliveProxy = null;
            }

            // Remove listeners.
            ClientEventsHandler.UnRegister(this.contextId);

            // Skipped when the id is already empty, so the listener is removed at most once.
            if (!String.IsNullOrEmpty(this.notificationListenerId))
            {
                NotificationBusRepository.GetBus(this.localBusId).RemoveListener(this.notificationListenerId);
                this.notificationListenerId = String.Empty;
            }

            if (!String.IsNullOrEmpty(this.localBusId))
            {
                // The bus is looked up again by id, since only the id is stored.
                NotificationBusRepository.RemoveBus(NotificationBusRepository.GetBus(this.localBusId));
                this.localBusId = String.Empty;
            }

            // Done
            this.isDisposed = true;
        }

        /// <summary>
        /// Standard dispose pattern; suppressing finalization is possible because all cleanup ran
        /// here.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only reaches Dispose(false), which returns immediately.
        /// </summary>
        ~RemoteContextProvider()
        {
            this.Dispose(false);
        }

        // This is a way to ensure that the static constructor is executed.
        public static void Intialize()
        {
        }

        #endregion

        #region JIT Data Fetch

        /// <summary>
        /// Three paths. Off the UI thread, the action runs inline and synchronously, its exceptions
        /// reach the caller, and the keep-alive timer is not reset. On the UI thread with no pool,
        /// a new thread runs it. With a pool, it is queued and AsyncActionCompleted reports any
        /// error.
        /// </summary>
        private void ExecuteAsync(Action<ContextProviderService> action, String actionName)
        {
            // If we're not on the ui thread, do this synchronously.
            if (!SilverDispatcher.IsOnUIThread)
            {
                // Callers such as GetRootNodes rely on this branch being synchronous: the action
                // has finished before ExecuteAsync returns.
                action.Invoke(service);
                ClientEventsHandler.GetNow();

                return;
            }

            // The pool may be absent, in which case the thread branch below is used.
            IThreadPool threadPool = LocalServicesHelper.RemoteContextPool;
            if (threadPool == null)
            {
                // The action is handed over as the thread argument and reaches the lambda as x.
                SilverDispatcher.StartThread((Action<ContextProviderService> x) =>
                {
                    x.Invoke(service);
                    this.ResetKeepAliveTimer();
                    ClientEventsHandler.GetNow();
                }, action);

                return;
            }

            // Exceptions thrown here reach AsyncActionCompleted through
            // RunWorkerCompletedEventArgs.Error.
            threadPool.RunAsync(() =>
            {
                action.Invoke(service);
                this.ResetKeepAliveTimer();
            }, AsyncActionCompleted);
        }

        /// <summary>
        /// Returns true only when the action was queued. A null action runs nothing and returns
        /// false; with no pool the action runs inline and also returns false, so false does not
        /// mean the action did not run.
        /// </summary>
        public static Boolean ExecuteInPool(Action action)
        {
            if (action == null) return false;

            IThreadPool threadPool = LocalServicesHelper.RemoteContextPool;
            if (threadPool == null)
            {
                action.Invoke();
                return false;
            }

            // No completion callback, so errors here are not shown through AsyncActionCompleted.
            threadPool.RunAsync(() => action.Invoke(), null);
            return true;
        }

        /// <summary>
        /// Tolerates null args. On error, the popup is sent through SilverDispatcher.Send; GetNow
        /// runs whether or not there was an error.
        /// </summary>
        public static void AsyncActionCompleted(RunWorkerCompletedEventArgs args)
        {
            if ((args != null) && (args.Error != null))
            {
                Exception ex = args.Error;
                SilverDispatcher.Send(() => SilverErrorPopup.ShowException("Error when saving data", "Your changes could not be applied due to an error", ex));
            }

            ClientEventsHandler.GetNow();
        }

        /// <summary>
        /// Synchronized locks on this instance, so notifications arriving on background threads are
        /// applied to the tree one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ReceiveServerNotification(ContextProviderNodeChangedNotification notification)
        {
            // If we're editing, then trash these notifications.
            if (this.completeType != null) return;

            // A null path counts as empty. The parent path drops the last segment: ["A","B","C"]
            // gives ["A","B"], and a single-segment path gives an empty parent path.
            String[] path = notification.Path ?? new String[0];
            String[] pathToParent = path.Length > 1 ? path.Take(path.Length - 1).ToArray() : new String[0];
            try
            {
                // If we remove a list item, this is how the notification comes in.
                if (notification.NotificationType == ContextProviderEventType.Delete)
                {
                    // Children arrays are never edited in place: each change copies the array to a
                    // list, edits it and assigns a new array.
                    ContextProviderNode node = this.root.Navigate(path);
                    if (node != null)
                    {
                        ContextProviderNode parent = this.root.Navigate(pathToParent);
                        List<ContextProviderNode> children = new List<ContextProviderNode>(parent.Children);
                        children.Remove(node);
                        parent.Children = children.ToArray();

                        // The event carries the notification's Node, not the removed local node.
                        this.OnNodeChanged(ContextProviderEventType.Delete, path, notification.Node);
                    }
                }

                // Otherwise we need to update a node.
                else
                {
                    // An item is added.
                    if (notification.NotificationType == ContextProviderEventType.Add)
                    {
                        // An Add for a path that already exists is logged and ignored. This early
                        // return, like the two below, also skips the global-issue update at the
                        // end of the try block.
                        ContextProviderNode node = this.root.Navigate(path);
                        if (node != null)
                        {
                            log.LogWarn(this, "Duplicate node add: {0}.", String.Join(".", path));
                            return;
                        }

                        ContextProviderNode newNode = notification.ProviderNode;
                        if (newNode == null)
                        {
                            log.LogWarn(this, "Invalid client notification received.");
                            return;
                        }

                        // A missing parent means the notification cannot be placed in the tree, so
                        // it is dropped.
                        ContextProviderNode parent = this.root.Navigate(pathToParent);
                        if (parent == null)
                        {
                            log.LogWarn(this, "Could not find parent node path for '{0}'.", String.Join(".", path));
                            return;
                        }

                        List<ContextProviderNode> children = new List<ContextProviderNode>(parent.Children);
                        children.Add(newNode);
                        parent.Children = children.ToArray();

                        this.OnNodeChanged(ContextProviderEventType.Add, path, newNode.Node);
                    }

                    // Otherwise this is a value update, so handle it appriopriately.
                    else if (notification.NotificationType == ContextProviderEventType.Update)
                    {
                        // This is a value update, but no new node. Easy.
                        if (notification.Node is ContextPropertyNode)
                        {
                            // A property update applies only when the local node has exactly the
                            // same runtime type as the incoming one; otherwise it is just logged.
                            ContextProviderNode node = this.root.Navigate(path);
                            if ((node == null) || (node.Node.GetType() != notification.Node.GetType()))
                            {
                                log.LogWarn(this, "Incorrect node updated information type: {0}.", String.Join(".", path));
                            }
                            else
                            {
                                node.Node = notification.Node;
                                node.Value = notification.PropertyValue;
                                // Old issues are cleared here; any new ones are applied by the
                                // validation loop below in the same call.
                                node.ValidationIssues = new ValidationIssue[0];
                                // Editor configuration is replaced only when the notification
                                // carries a provider node; otherwise the existing values stay.
                                if (notification.ProviderNode != null)
                                    node.EditorConfigurationValues = notification.ProviderNode.EditorConfigurationValues;

                                this.OnNodeChanged(ContextProviderEventType.Update, path, node.Node);
                            }
                        }

                        // Otherwise this is a structural update - the node needs to be replaced (and we need to raise the add and remove events.
                        else
                        {
                            // For a non-property node, the whole subtree is swapped. The new node
                            // is appended, so it moves to the end of the parent's children, and
                            // listeners see a Delete and then an Add for the same path.
                            ContextProviderNode node = this.root.Navigate(path);
                            ContextProviderNode parent = this.root.Navigate(pathToParent);
                            if ((node == null) || (parent == null) || (notification.ProviderNode == null))
                            {
                                log.LogWarn(this, "Incorrect node update information received.");
                            }
                            else
                            {
                                List<ContextProviderNode> children = new List<ContextProviderNode>(parent.Children);
                                children.Remove(node);
                                children.Add(notification.ProviderNode);
                                parent.Children = children.ToArray();

                                this.OnNodeChanged(ContextProviderEventType.Delete, path, node.Node);
                                this.OnNodeChanged(ContextProviderEventType.Add, path, notification.ProviderNode.Node);
                            }
                        }

                        // Runs only for Update notifications. Issues are grouped by
                        // ReferenceProperty, and each group replaces the issue list of one
                        // property node.
                        if ((notification.ValidationIssues != null) && (notification.ValidationIssues.Length > 0))
                        {
                            // Split the reasons up by "/" so they are properly divided.
                            var reasons = from issue in notification.ValidationIssues
                                          group issue by issue.ReferenceProperty;

                            foreach (var issue in reasons)
                            {
                                // The key is split on backslashes, so a reference property "A\B"
                                // navigates to ["A","B"].
                                String[] path2 = (issue.Key ?? String.Empty).Split('\\');
                                if (path2 == null || path2.Length == 0) continue;

                                ContextProviderNode node = this.root.Navigate(path2);
                                // Issues for paths that are not loaded, or that point at
                                // non-property nodes, are skipped.
                                if ((node == null) || !(node.Node is ContextPropertyNode)) continue;

                                node.ValidationIssues = issue.ToArray();
                                this.OnNodeChanged(ContextProviderEventType.Update, path2, node.Node);
                            }
                        }
                    }
                }

                // Done.
                this.globalIssues = notification.ValidationIssues;
                // Every notification that reaches this point replaces the global issues, even with
                // null. A root-level Update then makes listeners re-read them.
                this.UpdateGlobalIssues();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a bad notification does not escape into the
                // bus's background thread.
                log.LogError(this, ex);
            }
        }

        /// <summary>
        /// Signals a change at the empty path with the root's node; before the tree is loaded, it
        /// does nothing.
        /// </summary>
        private void UpdateGlobalIssues()
        {
            // If we've loaded, force them to be displayed again.
            if (this.root != null) this.OnNodeChanged(ContextProviderEventType.Update, new String[0], this.root.Node);
        }

        #endregion

        #region IContextProvider Members

        #region Get

        public String ContextID
        {
            get
            {
                // Asks the service on every read instead of returning the stored id; the setter
                // always throws.
                return RemoteContextProvider.service.GetContextID(SilverServices.Context, this.contextId);
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The first call loads the tree and must run off the UI thread, because it blocks. There
        /// ExecuteAsync runs the load inline and sets the event before WaitOne, so the wait returns
        /// at once. Only non-null category children of the root are returned.
        /// </summary>
        public ContextNode[] GetRootNodes()
        {
            if (this.root == null)
            {
                if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method can only be called from a non-ui thread.");
                this.ExecuteAsync(cp =>
                {
                    try
                    {
                        this.root = cp.GetSnapshot(SilverServices.Context, this.contextId);
                        this.globalIssues = cp.GetInvalidReasons(SilverServices.Context, this.contextId);
                    }
                    finally
                    {
                        this.rootNodesEvent.Set();
                    }
                }, "ROOT");
                this.rootNodesEvent.WaitOne();
            }

            return (from n in this.root.Children ?? new ContextProviderNode[0]
                    where n != null && n.Node is ContextCategoryNode
                    select n.Node).ToArray();
        }

        /// <summary>
        /// Guard for the methods that read the loaded tree; GetRootNodes is what loads it, whatever
        /// the message says.
        /// </summary>
        private void TestRootNode()
        {
            if (this.root == null) throw new InvalidOperationException("You must call 'GetRootCategoryNodes' first.");
        }

        /// <summary>
        /// Throws for a missing path or a non-category node; otherwise returns every non-null
        /// child, of any node kind.
        /// </summary>
        public ContextNode[] GetChildrenNodes(String[] path)
        {
            this.TestRootNode();
            ContextProviderNode node = this.root.Navigate(path);
            if ((node == null) || (node.Node == null)) throw new InvalidOperationException("Path not found.");
            if (!(node.Node is ContextCategoryNode)) throw new InvalidOperationException("Specified node is not a category node.");

            return (from n in node.Children ?? new ContextProviderNode[0]
                    where n != null && n.Node != null
                    select n.Node).ToArray();
        }

        /// <summary>
        /// Reads only from the loaded tree. A list property yields its ItemLabels rather than its
        /// items, and a property without a stored Value yields null.
        /// </summary>
        public Object GetValue(String[] path)
        {
            this.TestRootNode();
            ContextProviderNode node = this.root.Navigate(path);
            // A null path is shown as empty in the message.
            if ((node == null) || !(node.Node is ContextPropertyNode)) throw new InvalidOperationException(String.Format("Specified node not found or not a property: '{0}'.", String.Join(".", path ?? new String[0])));

            if (node.Node is ContextListPropertyNode)
            {
                return ((ContextListPropertyNode)node.Node).ItemLabels;
            }
            else
                return (node.Value == null) ? null : node.Value.OutputValue;
        }

        #endregion

        #region Set

        /// <summary>
        /// The local tree is not changed here; it changes only when ReceiveServerNotification
        /// applies the update the server sends back.
        /// </summary>
        public void SetValue(String[] path, Object value)
        {
            this.ExecuteAsync(c => c.SetValue(SilverServices.Context, this.contextId, path, value.MakeDataPair("value")), "SET");
        }

        /// <summary>
        /// Goes straight to the service rather than the local tree, and blocks, so it is rejected
        /// on the UI thread.
        /// </summary>
        public Object GetValue(String[] path, Int32 index)
        {
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method cannot be called on a ui thread.");
            this.TestRootNode();
            return RemoteContextProvider.service.GetListValue(SilverServices.Context, this.contextId, path, index);
        }

        public void SetValue(String[] path, Int32 index, Object value)
        {
            this.TestRootNode();
            // Fire-and-forget: the list item change is not reflected locally until a notification
            // arrives.
            this.ExecuteAsync(c => c.SetListValue(SilverServices.Context, this.contextId, path, index, value.MakeDataPair("value")), "SET LIST");
        }

        /// <summary>
        /// Synchronous service call; the returned Int32 comes from the server.
        /// </summary>
        public Int32 AddValue(String[] path, String itemType)
        {
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method cannot be called on a ui thread.");
            this.TestRootNode();
            return RemoteContextProvider.service.AddValue(SilverServices.Context, this.contextId, path, itemType);
        }

        /// <summary>
        /// Same as AddValue, but the item goes in at the given index.
        /// </summary>
        public Int32 InsertValue(String[] path, Int32 index, String itemType)
        {
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method cannot be called on a ui thread.");
            this.TestRootNode();
            return RemoteContextProvider.service.InsertValue(SilverServices.Context, this.contextId, path, index, itemType);
        }

        public void RemoveValue(String[] path, Int32 index)
        {
            this.TestRootNode();
            // Removal goes through ExecuteAsync; on the UI thread it runs on a worker and returns
            // at once.
            this.ExecuteAsync(c => c.RemoveValue(SilverServices.Context, this.contextId, path, index), "REMOVE LIST");
        }

        /// <summary>
        /// Blocking call that returns the index the server reports after the move.
        /// </summary>
        public Int32 MoveValueUp(String[] path, Int32 index)
        {
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method cannot be called on a ui thread.");
            this.TestRootNode();
            return RemoteContextProvider.service.MoveValueUp(SilverServices.Context, this.contextId, path, index);
        }

        public Int32 MoveValueDown(String[] path, Int32 index)
        {
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method cannot be called on a ui thread.");
            this.TestRootNode();
            return RemoteContextProvider.service.MoveValueDown(SilverServices.Context, this.contextId, path, index);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Returns the global issues when there are any. Otherwise it gathers the per-property
        /// issues of the whole tree from the empty root path, which requires the tree to be loaded.
        /// </summary>
        public ValidationIssue[] GetInvalidReasons()
        {
            if ((this.globalIssues == null) || (this.globalIssues.Length == 0)) return this.GetInvalidReasons(new String[0]);
            return this.globalIssues;
        }

        /// <summary>
        /// An unknown path yields an empty array rather than an exception. The node itself and all
        /// its descendants are scanned, but only property nodes contribute issues.
        /// </summary>
        public ValidationIssue[] GetInvalidReasons(String[] path)
        {
            this.TestRootNode();
            ContextProviderNode node = this.root.Navigate(path);
            if (node == null) return new ValidationIssue[0];

            List<ValidationIssue> issues = new List<ValidationIssue>();
            foreach (ContextProviderNode node2 in node.DescendantsAndSelf())
            {
                if ((node2 == null) || !(node2.Node is ContextPropertyNode)) continue;

                issues.AddRange(node2.ValidationIssues ?? new ValidationIssue[0]);
            }

            return issues.ToArray();
        }

        #endregion
        #region Editing

        /// <summary>
        /// Only the first call counts. The field is set before any work is queued, so notifications
        /// that arrive during the server call are already ignored.
        /// </summary>
        public void EditComplete(EditCompleteType completeType)
        {
            // if this has already been triggered, then quit.
            if (this.completeType.HasValue) return;

            this.completeType = completeType;

            // The service instance passed in by ExecuteAsync is not used; InvokeEditComplete calls
            // the static service itself.
            this.ExecuteAsync(s => this.InvokeEditComplete(completeType), "COMPLETE");
        }

        /// <summary>
        /// Steps run in a fixed order: BeforeEditComplete on the UI thread, the server call,
        /// AfterEditComplete, stopping the keep-alive timer, then GetNow.
        /// </summary>
        private void InvokeEditComplete(EditCompleteType completeType)
        {
            SilverDispatcher.Send(() =>
            {
                if (this.BeforeEditComplete != null) this.BeforeEditComplete.Invoke(this, new ContextProviderEditCompleteEventArgs(completeType));
            });

            try
            {
                // A persistent provider sends Saved as Submit; every other combination goes
                // through EditComplete with the requested type.
                if (this.persistent && completeType == EditCompleteType.Saved)
                    service.Submit(SilverServices.Context, this.contextId);
                else
                    service.EditComplete(SilverServices.Context, this.contextId, completeType);
            }
            catch (Exception ex)
            {
                SilverDispatcher.Send(() => SilverErrorPopup.ShowException("Error when saving data", "Your data could not be saved successfully due to an error", ex));

                // After a failure, AfterEditComplete listeners are told Canceled, so they do not
                // treat the data as saved.
                completeType = EditCompleteType.Canceled;
            }

            // Receives the local completeType, which the catch block may have turned into
            // Canceled.
            SilverDispatcher.Send(() =>
            {
                if (this.AfterEditComplete != null) this.AfterEditComplete.Invoke(this, new ContextProviderEditCompleteEventArgs(completeType));
            });

            // Stop the keep alive timer.
            this.StopKeepAliveTimer();

            ClientEventsHandler.GetNow();
        }

        public void EditComplete(EditCompleteType completeType, string[] path)
        {
        }

        public void EditComplete(EditCompleteType completeType, string[] path, Int32 index)
        {
        }

        /// <summary>
        /// BeforeSubmit is raised through SilverDispatcher.Send with this provider as its argument,
        /// before the submit is handed to ExecuteAsync.
        /// </summary>
        public void Submit()
        {
            // Event.
            if (this.BeforeSubmit != null) SilverDispatcher.Send(x => this.BeforeSubmit.Invoke(x), this);

            // Do work.
            this.ExecuteAsync(x => x.Submit(SilverServices.Context, this.contextId), "SUBMIT");
        }

        #endregion
        #region Nested

        /// <summary>
        /// Two blocking service calls: create a child context, then register an editor for it. The
        /// id RegisterEditor returns becomes the new provider's context id. An empty id from the
        /// first call yields null.
        /// </summary>
        public IContextProvider CreateContextForProperty(String[] path)
        {
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method cannot be called on a ui thread.");

            String contextId = RemoteContextProvider.service.CreateContextForProperty(SilverServices.Context, this.contextId, path);
            if (String.IsNullOrEmpty(contextId)) return null;

            // The child is non-persistent and is not added to OwnedContexts here.
            return new RemoteContextProvider(RemoteContextProvider.service.RegisterEditor(SilverServices.Context, contextId), false);
        }

        public IContextProvider CreateContextForProperty(String[] path, Int32 index)
        {
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method cannot be called on a ui thread.");

            String contextId = RemoteContextProvider.service.CreateContextForPropertyWithIndex(SilverServices.Context, this.contextId, path, index);
            if (String.IsNullOrEmpty(contextId)) return null;

            return new RemoteContextProvider(RemoteContextProvider.service.RegisterEditor(SilverServices.Context, contextId), false);
        }

        /// <summary>
        /// Adds a list item and opens a context for it on the server in one call, then registers an
        /// editor the same way as CreateContextForProperty.
        /// </summary>
        public IContextProvider AddValueAndCreateContext(String[] path, String itemType)
        {
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method cannot be called on a ui thread.");

            String contextId = RemoteContextProvider.service.AddValueAndCreateContext(SilverServices.Context, this.contextId, path, itemType);
            if (String.IsNullOrEmpty(contextId)) return null;
            String newContextId = RemoteContextProvider.service.RegisterEditor(SilverServices.Context, contextId);
            return new RemoteContextProvider(newContextId, false);
        }

        #endregion
        #region Editor Config

        /// <summary>
        /// Reads from the loaded tree only. A missing or non-property node gives an empty
        /// dictionary, null pairs are skipped, and duplicate pair names would make ToDictionary
        /// throw.
        /// </summary>
        public IDictionary<String, Object> GetEditorConfigurationValue(String[] path)
        {
            this.TestRootNode();
            ContextProviderNode node = this.root.Navigate(path);
            if ((node == null) || !(node.Node is ContextPropertyNode)) return new Dictionary<String, Object>();

            return (from dp in node.EditorConfigurationValues ?? new DataPair[0]
                    where dp != null
                    select dp).ToDictionary(dp => dp.Name, dp => dp.OutputValue);
        }

        /// <summary>
        /// Returns default(T) both when the key is missing and when the value has another type; for
        /// example, an Int32 read as String gives null.
        /// </summary>
        public T GetEditorConfigurationValue<T>(String[] path, String dataKey)
        {
            Object obj = this.GetEditorConfigurationValue(path, dataKey);
            return obj is T ? (T)obj : default(T);
        }

        /// <summary>
        /// Rebuilds the whole dictionary on each call to look up one key.
        /// </summary>
        public Object GetEditorConfigurationValue(String[] path, String dataKey)
        {
            var cfg = this.GetEditorConfigurationValue(path);
            if ((cfg != null) && cfg.ContainsKey(dataKey)) return cfg[dataKey];

            return null;
        }

        /// <summary>
        /// After the first call the cached result, even null, is returned on any thread. The first
        /// call must be off the UI thread. Editors with no class name, or null entries, are
        /// filtered out before caching.
        /// </summary>
        public virtual ObjectEditorInformation GetObjectEditors()
        {
            if (this.getObjectEditorsInvoked) return this.cachedObjectEditors;

            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("You can only call this method (RemoteContextProvider.GetObjectEditors) from a non-UI thread.");

            this.getObjectEditorsInvoked = true;

            var oeInfo = service.GetObjectEditors(SilverServices.Context, contextId);
            if (oeInfo != null && oeInfo.Editors != null)
            {
                oeInfo.Editors = (from e in oeInfo.Editors where e != null && !string.IsNullOrWhiteSpace(e.EditorClassName) select e).ToArray();
            }
            return this.cachedObjectEditors = oeInfo;
        }

        #endregion
        #region Events

        public bool IsAsync
        {
            get
            {
                // Always true: this provider's writes complete later, not before the call returns.
                return true;
            }
        }

        public event ContextProviderEditCompleteEventHandler BeforeEditComplete;
        public event ContextProviderEditCompleteEventHandler AfterEditComplete;
        public event ContextProviderEventHandler NodeChanged;
        public event SimpleContextProviderEventHandler BeforeSubmit;

        /// <summary>
        /// When called off the UI thread, it passes itself to SilverDispatcher.Send with the same
        /// arguments and returns, so NodeChanged is raised only on the UI thread.
        /// </summary>
        private void OnNodeChanged(ContextProviderEventType eventType, String[] path, ContextNode node)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(this.OnNodeChanged, eventType, path, node);
                return;
            }

            if (this.NodeChanged != null)
                this.NodeChanged.Invoke(this, new ContextProviderEventArgs(eventType, path, node));
        }

        #endregion
        #region Cancellation

        public void Cancel()
        {
            this.TestRootNode();
            // Requires the loaded tree, then hands the cancel to ExecuteAsync.
            this.ExecuteAsync(c => c.Cancel(SilverServices.Context, this.contextId), "CANCEL");
        }

        public void CommitChanges()
        {
            this.TestRootNode();
            // Same pattern as Cancel, for committing pending changes.
            this.ExecuteAsync(c => c.CommitChanges(SilverServices.Context, this.contextId), "COMMIT CHANGES");
        }

        /// <summary>
        /// Cached after the first answer. A ContextRootNode at the root answers without a service
        /// call. Otherwise TestRootNode throws when nothing is loaded, so the blocking service call
        /// is reached only when the root is loaded but of another node type.
        /// </summary>
        public Boolean CanCancel()
        {
            if (this.canCancelCache.HasValue) return this.canCancelCache.Value;

            // Don't have to call over the service
            if (this.root != null && this.root.Node is ContextRootNode)
            {
                this.canCancelCache = ((ContextRootNode)this.root.Node).CanCancel;
                return this.canCancelCache.Value;
            }

            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method cannot be called on a ui thread.");

            this.TestRootNode();
            
            this.canCancelCache = service.CanCancel(SilverServices.Context, this.contextId);

            return this.canCancelCache.Value;
        }

        public EditCompleteType? CompletedType
        {
            // Null until EditComplete has run; Reset sets it back to null.
            get { return this.completeType; }
        }

        /// <summary>
        /// Makes the provider editable again after an edit completed.
        /// </summary>
        public void Reset()
        {
            // Clearing completeType re-enables notification handling and lets EditComplete run
            // again.
            this.completeType = null;
            this.canCancelCache = null;
        }

        public bool AutoReset { get; set; }

        /// <summary>
        /// Target of OwnedContextValueChanged; nothing in this class sets it.
        /// </summary>
        public IContextProvider Parent { get; set; }

        /// <summary>
        /// Guarded by locking the list itself in every member that touches it.
        /// </summary>
        private readonly List<IContextProvider> ownedContexts = new List<IContextProvider>();

        public IContextProvider[] OwnedContexts
        {
            // Returns a copy, so callers can iterate while other threads add or remove.
            get { lock (this.ownedContexts) return this.ownedContexts.ToArray(); }
        }

        public void AddOwnedContext(IContextProvider context)
        {
            // Adding a context already present does nothing.
            lock (this.ownedContexts)
                if (!this.ownedContexts.Contains(context)) this.ownedContexts.Add(context);
        }

        public void RemoveOwnedContext(IContextProvider context)
        {
            lock (this.ownedContexts)
                this.ownedContexts.Remove(context);
        }

        /// <summary>
        /// Passes the change up to Parent, if one is set.
        /// </summary>
        public void OwnedContextValueChanged(IContextProvider contextProvider, TorveNor.Design.Properties.Internal.Commands.IContextProviderCommand command)
        {
            // With no Parent set, the change is dropped here.
            if (this.Parent != null)
                this.Parent.OwnedContextValueChanged(contextProvider, command);
        }

        /// <summary>
        /// Drops the last command of the server's context.
        /// </summary>
        public void RemoveCommand()
        {
            this.TestRootNode();
            // Requires the loaded tree; the server call runs through ExecuteAsync.
            this.ExecuteAsync(c => c.RemoveCommand(SilverServices.Context, this.contextId), "REMOVE COMMAND");
        }

        #endregion

        #endregion

        #region KeepAliveProxy

        /// <summary>
        /// Holds the two-minute keep-alive timer for one provider. Dispose clears the back
        /// reference, so later ticks do nothing.
        /// </summary>
        private class KeepAliveProxy : IDisposable
        {
            private System.Threading.Timer keepAliveTimer = null;

            /// <summary>
            /// Back reference used to reach ExecuteAsync and the context id; null after Dispose.
            /// </summary>
            private RemoteContextProvider provider = null;

            /// <summary>
            /// The first tick comes two minutes after construction, then every two minutes unless
            /// reset.
            /// </summary>
            public KeepAliveProxy(RemoteContextProvider provider)
            {
                this.provider = provider;

                // Create the keep alive timer.
                keepAliveTimer = new System.Threading.Timer(this.OnKeepAliveTimerTick, null, TimeSpan.FromMinutes(2), TimeSpan.FromMinutes(2));
            }

            /// <summary>
            /// Timer callbacks run on thread-pool threads, so ExecuteAsync runs the ping inline,
            /// and a ping does not reset the timer itself.
            /// </summary>
            private void OnKeepAliveTimerTick(Object state)
            {
                if (this.provider == null) return;

                this.provider.ExecuteAsync(s =>
                {
                    try
                    {
                        s.KeepContextAlive(SilverServices.Context, this.provider.contextId);
                    }
                    catch
                    {
                        // After a failed ping the timer is halted (-1 is infinite) but not
                        // disposed.
                        this.keepAliveTimer.Change(-1, -1);
                    }
                }, "Keep Alive");

            }

            /// <summary>
            /// Pushes the next tick two minutes out. Once StopKeepAliveTimer has nulled the timer,
            /// this does nothing.
            /// </summary>
            public void ResetKeepAliveTimer()
            {
                if (this.keepAliveTimer != null) this.keepAliveTimer.Change(TimeSpan.FromMinutes(2), TimeSpan.FromMinutes(2));
            }

            public void StopKeepAliveTimer()
            {
                if (this.keepAliveTimer != null)
                {
                    // Halts the timer before disposing it and clearing the field, so the reset and
                    // stop calls become no-ops afterwards.
                    this.keepAliveTimer.Change(-1, -1);
                    this.keepAliveTimer.Dispose();
                    this.keepAliveTimer = null;
                }
            }

            public void Dispose()
            {
                // Stops the timer first, then drops the provider so a tick already under way
                // returns early.
                this.StopKeepAliveTimer();
                this.provider = null;
            }
        }

        #endregion
    }
}
