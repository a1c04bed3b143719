/*
 * Exposes a tree of generators (categories holding properties and subcategories) through
 * IContextProvider. Path-based calls navigate from a root generator that a subclass must set
 * exactly once before use. Visible generators become ContextNode objects. Value edits go to
 * property generators and, when CanCancel allows, are recorded as commands on a stack that Cancel
 * rolls back last-first. Root generator events become NodeChanged notifications until the edit is
 * completed. EditComplete runs once: it cancels if asked, raises the before and after events, and
 * disposes the root.
 */
using TorveNor.Design.Properties.Internal;
using TorveNor.Design.Properties.Internal.Commands;
using TorveNor.ServiceLayer;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

namespace TorveNor.Design.Properties
{

    public abstract class GeneratorBasedContextProvider : IContextProvider, IDisposable
    {

        protected GeneratorBasedContextProvider()
        {
            // The ID is stamped as the Source of every validation issue this provider returns.
            this.ContextID = Guid.NewGuid().ToString();
        }

        private ICategoryGenerator root = null;
        /// <summary>
        /// Becomes true only on a non-null assignment, so assigning null leaves the root open for a
        /// later non-null value.
        /// </summary>
        private bool rootSet = false;

        protected ICategoryGenerator RootGenerator
        {
            get
            {
                return root;
            }
            set
            {
                if (rootSet)
                    throw new InvalidOperationException("You cannot set the root category generator more than once.");

                this.root = value;
                this.rootSet = (root != null);
                // Because a second non-null assignment throws, the three handlers are attached to
                // a root only once; the command stack is reset alongside.
                ConnectRootGenerator();
                commands = new Stack<IContextProviderCommand>();
            }
        }

        /// <summary>
        /// Called first by the query, validation, submit and completion entry points, so a missing
        /// root throws InvalidOperationException instead of failing deeper down.
        /// </summary>
        protected virtual void CheckRootGenerator()
        {
            if (root == null)
                throw new InvalidOperationException("Root generator not yet set.");
        }

        /// <summary>
        /// Removes exactly the handlers ConnectRootGenerator adds; does nothing while root is null.
        /// </summary>
        protected void DisconnectRootGenerator()
        {
            if (root != null)
            {
                root.PropertyChanged -= OnGeneratorPropertyChanged;
                root.PropertyValueChanged -= OnGeneratorPropertyValueChanged;
                root.StructureChanged -= OnGeneratorStructureChanged;
            }
        }

        protected void ConnectRootGenerator()
        {
            if (root != null)
            {
                root.PropertyChanged += OnGeneratorPropertyChanged;
                root.PropertyValueChanged += OnGeneratorPropertyValueChanged;
                root.StructureChanged += OnGeneratorStructureChanged;
            }
        }

        public string ContextID 
        {
            get;
            set;
        }

        #region query

        public ContextNode[] GetRootNodes()
        {
            CheckRootGenerator();
            
            // Only visible category children of the root become root nodes; property generators
            // directly under the root are left out, unlike in GetChildrenNodes.
            // ICategoryGeneratorEx flags are not copied onto these nodes.
            var nodes = (root.Children ?? new IGenerator[0]).OfType<ICategoryGenerator>().Where(cg => cg.IsVisible).Select( cg => new ContextCategoryNode(cg)).ToArray();
            return ProcessNodes(nodes);
        }

        /// <summary>
        /// Hook through which subclasses can reorder or replace the nodes from GetRootNodes and
        /// GetChildrenNodes; the default returns them unchanged.
        /// </summary>
        public virtual ContextNode[] ProcessNodes(ContextNode[] nodes)
        {
            return nodes;
        }

        public ContextNode[] GetChildrenNodes(string[] path)
        {
            CheckRootGenerator();
            var parent = root.Navigate<ICategoryGenerator>(path, true);
            // Both categories and properties are returned. The null event type makes list
            // properties read their current labels and IDs.
            var nodes = (parent.Children ?? new IGenerator[0]).Where(g => g.IsVisible).Select(g => ConvertGeneratorToNode(null, g)).ToArray();

            return ProcessNodes(nodes);
        }

        /// <summary>
        /// Optional interfaces add extras: help key, height (-1 when absent or null), focus,
        /// multi-edit support and, for categories, collapse and popup flags. For a Delete event,
        /// list labels and IDs are left empty instead of being read from the value. Any generator
        /// that is neither a category nor a property throws.
        /// </summary>
        private static ContextNode ConvertGeneratorToNode(ContextProviderEventType? eventType, IGenerator generator)
        {
            if (generator is ICategoryGenerator)
            {
                var cg = (ICategoryGenerator)generator;
                var result = new ContextCategoryNode(cg);

                if (generator is ICategoryGeneratorEx)
                {
                    var cgex = (ICategoryGeneratorEx)generator;
                    result.InitiallyCollapsed = cgex.IsInitiallyCollapsed;
                    result.UsePopupEditor = cgex.IsPopupEditor;
                }
                
                return result;
            }
            else if (generator is IPropertyGenerator)
            {
                var pg = (IPropertyGenerator)generator;
                string helpKey = null;
                if (generator is IPropertyGeneratorWithHelpKey)
                {
                    helpKey = ((IPropertyGeneratorWithHelpKey)generator).HelpKey;
                }

                double height = -1;
                if (generator is IPropertyGeneratorWithHeight)
                {
                    var heightOrW = ((IPropertyGeneratorWithHeight)generator).Height;
                    if (heightOrW.HasValue)
                        height = heightOrW.Value;
                }

                var multiEdit = generator as IMultiEditPropertyGenerator;

                bool focused = false;
                if (generator is IPropertyGeneratorWithFocus)
                {
                    focused = ((IPropertyGeneratorWithFocus)generator).Focused;
                }

                if (pg.IsList)
                {
                    var labels = (eventType.HasValue && eventType.Value == ContextProviderEventType.Delete)
                        ? new string[0]
                        : GetListLabels(pg);
                    var ids = (eventType.HasValue && eventType.Value == ContextProviderEventType.Delete)
                        ? new string[0]
                        : GetListIDs(pg);
                    return new ContextListPropertyNode(pg.Label, pg.SortKey, pg.EditorClassName, pg.DisplayLabel, labels, pg.MvcViewName)
                    {
                        HelpKey = helpKey,
                        DisplayLabelPosition = pg.DisplayLabelPosition,
                        Height = height,
                        SetFocus = focused,
                        ItemIDs = ids,
                        SupportsMultiEdit = multiEdit != null ? multiEdit.SupportsMultiEdit : false
                    };
                }
                else
                    return new ContextPropertyNode(pg.Label, pg.SortKey, pg.EditorClassName, pg.DisplayLabel, pg.MvcViewName)
                    {
                        HelpKey = helpKey,
                        DisplayLabelPosition = pg.DisplayLabelPosition,
                        Height = height,
                        SetFocus = focused,
                        SupportsMultiEdit = multiEdit != null ? multiEdit.SupportsMultiEdit : false
                    };
            }

            throw new InvalidOperationException("Unknown generator type.");
        }

        /// <summary>
        /// Walks the value the same way GetListLabels does, so IDs line up with labels position by
        /// position. Example: [entityA, null, "x"] gives [entityA's ID, "(null)", null], since "x"
        /// is not an IIdentifiedEntity.
        /// </summary>
        private static string[] GetListIDs(IPropertyGenerator property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));

            if (!property.IsList)
                throw new ArgumentException("Property is not a list property.", "property");

            object value = property.Value;
            if (value == null || !(value is System.Collections.IEnumerable))
                return new string[0];

            var list = new List<string>();
            foreach (object o in (System.Collections.IEnumerable)value)
            {
                list.Add((o == null) ? "(null)" : GetItemID(o));
            }
            return list.ToArray();
        }
        private static string GetItemID(object item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            var ie = item as IIdentifiedEntity;
            return ie != null ? ie.GetEntityId() : null;
        }

        private static string[] GetListLabels(IPropertyGenerator property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));

            if (!property.IsList)
                throw new ArgumentException("Property is not a list property.", "property");

            object value = property.Value;
            if (value == null || !(value is System.Collections.IEnumerable))
                return new string[0];

            var list = new List<string>();
            foreach (object o in (System.Collections.IEnumerable)value)
            {
                // A null or non-enumerable value gives no labels; null items show as "(null)".
                list.Add((o == null) ? "(null)" : o.ToString());
            }
            return list.ToArray();
        }

        #endregion

        public object GetValue(string[] path)
        {
            var prop = FindProperty(path);
            return prop.Value;
        }

        public void SetValue(string[] path, object value)
        {
            var prop = FindProperty(path);
            var oldVal = prop.Value;
            prop.Value = value;
            // The command is pushed after the assignment, with the old value and no index, so a
            // throwing setter records nothing.
            PushCommand(new SetValueCommand(this, path, oldVal, null));
        }

        internal IPropertyGenerator FindProperty(string[] path)
        {
            CheckRootGenerator();
            // Shared by every path-based read, edit and context call below.
            var prop = root.Navigate<IPropertyGenerator>(path, true);
            return prop;
        }

        public object GetValue(string[] path, int index)
        {
            var prop = FindProperty(path);
            return prop.GetListValue(index);
        }

        public void SetValue(string[] path, int index, object value)
        {
            var prop = FindProperty(path);
            // The old item is read before the write so rollback can restore it at the same index.
            var oldVal = prop.GetListValue(index);
            prop.SetListValue(index, value);
            PushCommand(new SetValueCommand(this, path, oldVal, index));
        }

        public int AddValue(string[] path, string itemType)
        {
            var prop = FindProperty(path);
            var idx = prop.AddListValue(itemType);
            // Records the index the property reports for the new item, which InsertValue likewise
            // uses instead of the requested index.
            PushCommand(new AddValueCommand(this, path, idx));
            return idx;
        }

        public int InsertValue(string[] path, int index, string itemType)
        {
            var prop = FindProperty(path);
            var idx = prop.InsertListValue(index, itemType);
            PushCommand(new AddValueCommand(this, path, idx));
            return idx;
        }

        public void RemoveValue(string[] path, int index)
        {
            var prop = FindProperty(path);
            // The removed item is captured before removal so the command holds it for rollback.
            var oldValue = prop.GetListValue(index);
            prop.RemoveListValue(index);
            PushCommand(new RemoveValueCommand(this, path, index, oldValue));
        }

        public int MoveValueUp(string[] path, int index)
        {
            var prop = FindProperty(path);
            var newIndex = prop.MoveListItemUp(index);
            // -1 means the item did not move, and nothing is recorded. The up command receives the
            // original index, whereas MoveValueDown passes the new index.
            if (newIndex != -1)
                PushCommand(new MoveValueUpCommand(this, path, index));
            return newIndex;
        }

        public int MoveValueDown(string[] path, int index)
        {
            var prop = FindProperty(path);
            var newIndex = prop.MoveListItemDown(index);
            if (newIndex != -1)
                PushCommand(new MoveValueDownCommand(this, path, newIndex));
            return newIndex;
        }

        #region Validation

        public virtual ValidationIssue[] GetInvalidReasons()
        {
            CheckRootGenerator();
            return GetInvalidReasons(root);
        }

        public virtual ValidationIssue[] GetInvalidReasons(string[] path)
        {
            var search = root.Navigate(path, true);
            return GetInvalidReasons(search);
        }

        /// <summary>
        /// Breadth-first walk from the given generator (the parameter hides the root field). It
        /// collects issues from every property generator, visible or not. Example: root with
        /// children P1 and C1 holding P2 yields P1's issues before P2's.
        /// ValidationEngine.InvalidateAll runs once the walk ends.
        /// </summary>
        private ValidationIssue[] GetInvalidReasons(IGenerator root)
        {
            var concatList = new List<ValidationIssue>();

            var queue = new Queue<IGenerator>();

            queue.Enqueue(root);

            while (queue.Count > 0)
            {
                var generator = queue.Dequeue();
                if (generator is IPropertyGenerator)
                {
                    concatList.AddRange((((IPropertyGenerator)generator).ValidationIssues ?? new ValidationIssue[0]).Select( vi => this.TransformValidationIssue(vi, generator)));
                }
                if (generator is ICategoryGenerator)
                {
                    foreach (var child in ((ICategoryGenerator)generator).Children ?? new IGenerator[0])
                        queue.Enqueue(child);
                }
            }

            ValidationEngine.InvalidateAll();

            return concatList.ToArray();
        }

        /// <summary>
        /// Changes the issue in place. Example: path ["General","Name"] gives ReferenceProperty
        /// "General\Name".
        /// </summary>
        private ValidationIssue TransformValidationIssue(ValidationIssue issue, IGenerator generator)
        {
            issue.Source = this.ContextID;
            issue.ReferenceProperty = String.Join("\\", generator.GetPath() ?? new string[0]);
            return issue;
        }
        #endregion

        #region Context Collapse & completion

        public void EditComplete(EditCompleteType completeType)
        {
            // The completed flag is set inside OnBeforeEditComplete, so an override that skips the
            // base leaves this guard open.
            if (completed.HasValue || disposed)
                return; // This method can get called twice

            CheckRootGenerator();
            // Rollback runs before the completion events, so handlers see the restored values.
            if (CanCancel() && completeType == EditCompleteType.Canceled)
                Cancel();
            OnBeforeEditComplete(completeType);
            InternalEditComplete(completeType);
            OnAfterEditComplete(completeType);
            if (root != null && root is IDisposable)
                ((IDisposable)root).Dispose();
        }

        protected virtual void OnBeforeEditComplete(EditCompleteType completeType)
        {
            if (BeforeEditComplete != null)
                BeforeEditComplete(this, new ContextProviderEditCompleteEventArgs(completeType));
            else
                OnBeforeEditCompleteNoSubscribers(completeType);
            // Set after the handlers run, so node changes raised by BeforeEditComplete handlers
            // are still reported. Those raised during InternalEditComplete and later are
            // suppressed by OnNodeChanged.
            completed = completeType;
        }
        /// <summary>
        /// Empty default called only when no BeforeEditComplete handler is attached;
        /// OnAfterEditCompleteNoSubscribers plays the same role for the after event.
        /// </summary>
        protected virtual void OnBeforeEditCompleteNoSubscribers(EditCompleteType completeType)
        {

        }

        protected virtual void OnAfterEditComplete(EditCompleteType completeType)
        {
            if (AfterEditComplete != null)
                AfterEditComplete(this, new ContextProviderEditCompleteEventArgs(completeType));
            else
                OnAfterEditCompleteNoSubscribers(completeType);
            
        }
        protected virtual void OnAfterEditCompleteNoSubscribers(EditCompleteType completeType)
        {

        }

        /// <summary>
        /// Completes every sub-context opened through the root. FilteredContextProvider extends
        /// this to also complete the wrapped provider.
        /// </summary>
        protected virtual void InternalEditComplete(EditCompleteType completeType)
        {
            if (root != null)
            {
                root.CompleteAllSubContexts(completeType);
            }
        }

        /// <summary>
        /// Completes one property's value context; unlike the parameterless overload it leaves this
        /// provider open.
        /// </summary>
        public void EditComplete(EditCompleteType completeType, string[] path)
        {
            var prop = FindProperty(path);
            prop.CompleteValueContext(completeType);
        }

        public void EditComplete(EditCompleteType completeType, string[] path, int index)
        {
            var prop = FindProperty(path);
            prop.CompleteListItemContext(index, completeType);
        }

        #endregion

        public virtual void Submit()
        {
            CheckRootGenerator();
            // BeforeSubmit handlers run before the generators submit.
            if (BeforeSubmit != null)
                BeforeSubmit(this);
            root.Submit();
        }

        public IContextProvider CreateContextForProperty(string[] path)
        {
            var prop = FindProperty(path);
            // The property builds the sub-context with this provider passed as its parent.
            return prop.CreateValueContext(this);
        }

        public IContextProvider CreateContextForProperty(string[] path, int index)
        {
            var prop = FindProperty(path);
            return prop.CreateListItemContext(this, index);
        }

        public IContextProvider AddValueAndCreateContext(string[] path, string itemType)
        {
            var prop = FindProperty(path);
            var idx = prop.AddListValue(itemType);
            // Recorded as in AddValue before the context for the new item is opened.
            PushCommand(new AddValueCommand(this, path, idx));
            return prop.CreateListItemContext(this, idx);
        }

        public IDictionary<string, object> GetEditorConfigurationValue(string[] path)
        {
            var prop = FindProperty(path);
            return prop.EditorData;
        }

        public T GetEditorConfigurationValue<T>(string[] path, string dataKey)
        {
            var value = GetEditorConfigurationValue(path, dataKey);
            // No conversion is attempted. A missing key, null, or a value of another type gives
            // default(T); for example, a stored int 5 read as long gives 0.
            return (!(value is T)) ? default(T) : (T)value;
        }

        public object GetEditorConfigurationValue(string[] path, string dataKey)
        {
            var data = GetEditorConfigurationValue(path);
            object result;
            if (data.TryGetValue(dataKey, out result))
                return result;
            else
                return null;
        }

        public virtual ObjectEditorInformation GetObjectEditors()
        {
            return null;
        }

        public virtual bool IsAsync { get { return false; } }

        #region Events

        public event ContextProviderEditCompleteEventHandler BeforeEditComplete;
        public event ContextProviderEditCompleteEventHandler AfterEditComplete;

        public event ContextProviderEventHandler NodeChanged;
        public event SimpleContextProviderEventHandler BeforeSubmit;

        void OnGeneratorStructureChanged(object sender, CategoryGeneratorEventArgs args)
        {
            // Structure changes on invisible generators are not reported.
            if (!args.Generator.IsVisible)
                return;
            OnNodeChanged(args.EventType, args.Generator);

        }

        void OnGeneratorPropertyValueChanged(object sender, PropertyGeneratorEventArgs args)
        {
            OnNodeChanged(ContextProviderEventType.Update, args.Property);
        }

        void OnGeneratorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A visibility change under the root becomes an Add or Delete node event only when
            // every ancestor is visible. A generator toggled inside a hidden category produces
            // nothing, because its node is not shown.
            if (sender is IGenerator && e.PropertyName == "IsVisible" && ((IGenerator)sender).IsChildOf(root))
            {
                var generator = (IGenerator)sender;

                if (generator.IsVisible)
                {
                    bool visiblePath = true;
                    for (var temp = generator.Parent; temp != null; temp = temp.Parent)
                    {
                        if (!temp.IsVisible)
                        {
                            visiblePath = false;
                            break;
                        }
                    }


                    if (visiblePath)
                        OnNodeChanged(ContextProviderEventType.Add, generator);
                }
                else
                {
                    bool visiblePath = true;
                    for (var temp = generator.Parent; temp != null; temp = temp.Parent)
                    {
                        if (!temp.IsVisible)
                        {
                            visiblePath = false;
                            break;
                        }
                    }

                    if (visiblePath)
                        OnNodeChanged(ContextProviderEventType.Delete, generator);
                }
            }
        }

        internal virtual void OnNodeChanged(ContextProviderEventType eventType, IGenerator generator)
        {
            // Suppressed when nobody listens, for the root itself, and once completion has begun.
            if (NodeChanged != null && generator != root && !completed.HasValue)
            {
                var node = ConvertGeneratorToNode(eventType, generator);
                NodeChanged(this, new ContextProviderEventArgs(eventType, generator.GetPath(), node));
            }
        }

        #endregion

        #region Disposing

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~GeneratorBasedContextProvider()
        {
            this.Dispose(false);
        }

        bool disposed = false;
        private EditCompleteType? completed = null;

        protected virtual void Dispose(bool disposing)
        {
            // The root is disposed and unhooked at most once; the finalizer path does the same
            // work.
            if (!disposed)
            {
                if (root != null)
                {
                    if (root is IDisposable)
                        ((IDisposable)root).Dispose();
                    root.PropertyChanged -= OnGeneratorPropertyChanged;
                    root.PropertyValueChanged -= OnGeneratorPropertyValueChanged;
                    root.StructureChanged -= OnGeneratorStructureChanged;
                }
            }
            disposed = true;
        }

        #endregion

        #region Commands

        private bool isCanceling = false;
        protected virtual void PushCommand(IContextProviderCommand command)
        {
            // Nothing is recorded when cancelling is off (the default), or while Cancel is
            // running, so edits made by rollbacks do not add new commands.
            if (!CanCancel() || isCanceling)
                return;

            // The stack is recreated lazily because Cancel sets it to null.
            if (commands == null)
                commands = new Stack<IContextProviderCommand>();
            commands.Push(command);
        }

        public virtual void Cancel()
        {
            if (!this.CanCancel())
                throw new NotSupportedException();

            if (commands == null)
                return;
            try
            {
                isCanceling = true;
                // Commands are undone last-first. If one rollback throws, the exception is logged
                // and the remaining commands are discarded with the stack.
                while (commands.Count > 0)
                {
                    var command = commands.Pop();
                    if (command != null)
                        command.Rollback();
                }
            }
            catch (Exception ex)
            {
                log.LogException(this, ex);
            }
            finally
            {
                commands = null;
                isCanceling = false;
            }
        }

        public virtual void CommitChanges()
        {
            if (!this.CanCancel())
                throw new NotSupportedException();

            // Clearing the stack means a later Cancel cannot undo changes made before this commit.
            if (commands != null)
                commands.Clear();
        }

        public virtual bool CanCancel()
        {
            // Default false disables command recording and makes Cancel and CommitChanges throw
            // NotSupportedException; subclasses enable undo by overriding.
            return false;
        }


        private Stack<IContextProviderCommand> commands = null;

        private static Log log = new Log("GeneratorBasedContextProvider");
        #endregion

    }

}
