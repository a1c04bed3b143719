using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Internal;
using TorveNor.Design.Properties.Internal.Commands;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// A base class for implementations of the IContextProvider interface that are based on category
    /// and property generators.
    /// </summary>
    /// <remarks>
    /// See also <see cref="IContextProvider"/>, <see cref="ICategoryGenerator"/> and <see cref="IPropertyGenerator"/>.
    /// </remarks>
    public abstract class GeneratorBasedContextProvider : IContextProvider, IDisposable
    {
        /// <summary>
        /// The root generator.
        /// </summary>
        private ICategoryGenerator root = null;

        /// <summary>
        /// Whether root has been set. To accommodate exceptions during the root setting, we keep both root and this variable.
        /// </summary>
        private bool rootSet = false;

        /// <summary>
        /// The commands that will have to be rolled back if this editing process is canceled.
        /// </summary>
        private Stack<IContextProviderCommand> commands = null;

        /// <summary>
        /// The edit completion type; when this has a value, a value has already been set and the context provider is unusable.
        /// </summary>
        private EditCompleteType? completed = null;

        /// <summary>
        /// Records whether this variable is disposed.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Specifies whether this context provider is currently canceling and undoing changes (we should not record those).
        /// When true, new commands will not be recorded (they are not necessary).
        /// </summary>
        private bool isCanceling = false;

        /// <summary>
        /// Creates the context provider with a random context ID.
        /// </summary>
        protected GeneratorBasedContextProvider()
        {
            // The ID is only a default; ContextID has a public setter, so callers may replace it.
            // Validation issues take it as their Source.
            ContextID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The root generator. Can only be set once, and this variable cannot be null.
        /// </summary>
        protected ICategoryGenerator RootGenerator
        {
            get { return root; }
            set
            {
                // The guard checks rootSet rather than root. Assigning null leaves rootSet false,
                // so a later assignment is still allowed.
                if(rootSet) throw new InvalidOperationException("You cannot set the root category generator more than once.");
                root = value;
                // rootSet is updated before ConnectRootGenerator runs. If connecting throws, a
                // non-null root still counts as set and cannot be replaced.
                rootSet = root != null;

                // Connect the root's properties and sub-collections.
                ConnectRootGenerator();

                // Create a command stack.
                commands = new Stack<IContextProviderCommand>();
            }
        }

        /// <summary>
        /// Called by all methods to check whether the root generator has been set.
        /// </summary>
        protected virtual void CheckRootGenerator()
        {
            // Only root is checked, not rootSet. After Dispose sets root to null, every method
            // that calls this check throws.
            if(root == null) throw new InvalidOperationException("Root generator not yet set.");
        }

        /// <summary>
        /// Called by derived classes; disconnect root generator stuff.
        /// </summary>
        protected void DisconnectRootGenerator()
        {
            // Detaching the handlers when they were never attached does no harm. It is a no-op for
            // delegates that are not in the invocation list.
            if(root != null)
            {
                root.PropertyChanged -= OnGeneratorPropertyChanged;
                root.PropertyValueChanged -= OnGeneratorPropertyValueChanged;
                root.StructureChanged -= OnGeneratorStructureChanged;
            }
        }

        /// <summary>
        /// Called by derived classes; connects root generator stuff.
        /// </summary>
        protected void ConnectRootGenerator()
        {
            if(root != null)
            {
                // Handlers are added without being removed first. Calling this twice with no
                // disconnect in between attaches them twice, and every NodeChanged event is then
                // raised twice.
                root.PropertyChanged += OnGeneratorPropertyChanged;
                root.PropertyValueChanged += OnGeneratorPropertyValueChanged;
                root.StructureChanged += OnGeneratorStructureChanged;
            }
        }

        /// <summary>
        /// Gets the context provider ID. Never null.
        /// </summary>
        public string ContextID
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the root nodes of the editor. Never null.
        /// </summary>
        /// <returns></returns>
        public ContextNode[] GetRootNodes()
        {
            CheckRootGenerator();
            // Only visible category generators become root nodes. Property generators directly
            // under the root are never shown at the top level.
            ContextCategoryNode[] rootCategories =
                (from cg in (root.Children ?? new IGenerator[0]).OfType<ICategoryGenerator>() where cg.IsVisible select new ContextCategoryNode(cg)).ToArray();

            // Call process nodes on result.
            return ProcessNodes(rootCategories);
        }

        /// <summary>
        /// This is an override point for filtering or reordering nodes. The default returns the
        /// same array instance unchanged.
        /// </summary>
        public virtual ContextNode[] ProcessNodes(ContextNode[] nodes)
        {
            return nodes;
        }

        /// <summary>
        /// Gets the children of a given node.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public ContextNode[] GetChildrenNodes(string[] path)
        {
            CheckRootGenerator();
            // Navigate is given true for its second argument. FindProperty passes the same flag,
            // and its exception documentation says lookups that fail throw
            // InvalidOperationException rather than returning null.
            ICategoryGenerator category = root.Navigate<ICategoryGenerator>(path, true);
            ContextNode[] result =
                (from g in category.Children ?? new IGenerator[0] where g.IsVisible select ConvertGeneratorToNode(null, g)).ToArray();
            return ProcessNodes(result);
        }

        /// <summary>
        /// Converts a generator into a node. Optionally, a context provider event type can be passed; if it is delete, the list labels and
        /// list ids will not be calculated.
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="generator"></param>
        /// <returns></returns>
        private static ContextNode ConvertGeneratorToNode(ContextProviderEventType? eventType, IGenerator generator)
        {
            if(generator is ICategoryGenerator)
            {
                ICategoryGenerator category = (ICategoryGenerator)generator;
                ContextCategoryNode node = new ContextCategoryNode(category);
                if(generator is ICategoryGeneratorEx)
                {
                    ICategoryGeneratorEx cg = (ICategoryGeneratorEx)generator;
                    node.InitiallyCollapsed = cg.IsInitiallyCollapsed;
                    node.UsePopupEditor = cg.IsPopupEditor;
                }
                return node;
            }
            else if(generator is IPropertyGenerator)
            {
                IPropertyGenerator property = (IPropertyGenerator)generator;

                // Add label and help key if possible.
                string helpKey = null;
                if(generator is IPropertyGeneratorWithHelpKey)
                {
                    helpKey = ((IPropertyGeneratorWithHelpKey)generator).HelpKey;
                }

                // Check for height generator.
                double height = -1;
                if(generator is IPropertyGeneratorWithHeight)
                {
                    double? h = ((IPropertyGeneratorWithHeight)generator).Height;
                    if(h.HasValue) height = h.Value;
                }

                // Check for multi edit generator
                IMultiEditPropertyGenerator multiEditProperty = generator as IMultiEditPropertyGenerator;
                // ReSharper disable once RedundantAssignment
                bool setFocus = false;
                if(generator is IPropertyGeneratorWithFocus)
                {
                    setFocus = ((IPropertyGeneratorWithFocus)generator).Focused;
                }

                if(property.IsList)
                {
                    // Get list IDs and labels.
                    string[] listLabels = eventType == ContextProviderEventType.Delete ? new string[0] : GetListLabels(property);
                    string[] listIDs = eventType == ContextProviderEventType.Delete ? new string[0] : GetListIDs(property);

                    ContextListPropertyNode node = new ContextListPropertyNode(generator.Label, generator.SortKey, property.EditorClassName,
                        property.DisplayLabel, listLabels, property.MvcViewName)
                    {
                        HelpKey = helpKey,
                        DisplayLabelPosition = property.DisplayLabelPosition,
                        Height = height,
                        SetFocus = setFocus,
                        ItemIDs = listIDs,
                        SupportsMultiEdit = multiEditProperty != null ? multiEditProperty.SupportsMultiEdit : false
                    };

                    return node;
                }
                else
                {
                    // No list IDs or labels.
                    // Create node.
                    var propNode = new ContextPropertyNode(generator.Label, generator.SortKey, property.EditorClassName,
                                property.DisplayLabel, property.MvcViewName)
                    {
                            HelpKey = helpKey,
                            DisplayLabelPosition = property.DisplayLabelPosition,
                            Height = height,
                            SetFocus = setFocus,
                            SupportsMultiEdit = multiEditProperty != null ? multiEditProperty.SupportsMultiEdit : false
                    };

                    return propNode;
                }
            }
            else throw new InvalidOperationException("Unknown generator type.");
        }

        /// <summary>
        /// Gets the IDs of items of a list-type property.
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        private static string[] GetListIDs(IPropertyGenerator property)
        {
            if(property == null) throw new ArgumentNullException("property");
            if(!property.IsList) throw new ArgumentException("Property is not a list property.", "property");

            // Get the value.
            Object listValue = property.Value;
            // A null value or one that is not enumerable is treated as an empty list rather than
            // as an error.
            if(listValue == null || !(listValue is System.Collections.IEnumerable)) return new string[0];
            List<string> result = new List<string>();
            foreach(object value in (System.Collections.IEnumerable)listValue)
            {
                // Null items map to "(null)". Items that are not IIdentifiedEntity map to null, so
                // this array stays the same length as the label array, index for index.
                result.Add((value == null ? "(null)" : GetItemID(value)));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Returns the ID of an item (if an identified entity).
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static string GetItemID(object item)
        {
            if(item == null) throw new ArgumentNullException("item");
            IIdentifiedEntity id = item as IIdentifiedEntity;
            return id != null ? id.GetEntityId() : null;
        }

        /// <summary>
        /// Gets the labels of items of a list-type property.
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        private static string[] GetListLabels(IPropertyGenerator property)
        {
            if(property == null) throw new ArgumentNullException("property");
            if(!property.IsList) throw new ArgumentException("Property is not a list property.", "property");

            // Get the value.
            Object listValue = property.Value;
            if(listValue == null || !(listValue is System.Collections.IEnumerable)) return new string[0];
            List<string> result = new List<string>();
            foreach(object value in (System.Collections.IEnumerable)listValue)
            {
                // Labels come from ToString, so a type that does not override it shows its type
                // name.
                result.Add((value == null ? "(null)" : value.ToString()));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Gets a given value.
        /// </summary>
        /// <param name="path"></param>
        public object GetValue(string[] path)
        {
            return FindProperty(path).Value;
        }

        /// <summary>
        /// Sets a value.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="value"></param>
        public void SetValue(string[] path, object value)
        {
            IPropertyGenerator property = FindProperty(path);
            // The previous value is read before the set so the command can restore it on cancel.
            // Reading it afterwards would record the new value.
            object prevValue = property.Value;
            property.Value = value;
            // The command records the undo only after the set succeeds. A set that throws never
            // leaves an entry on the stack.
            PushCommand(new SetValueCommand(this, path, prevValue, null));
        }

        /// <summary>
        /// Finds a property.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"> if the item could not be found.</exception>
        internal IPropertyGenerator FindProperty(string[] path)
        {
            CheckRootGenerator();
            IPropertyGenerator property = root.Navigate<IPropertyGenerator>(path, true);
            return property;
        }

        /// <summary>
        /// Gets a value in a list.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="index"></param>
        public object GetValue(string[] path, int index)
        {
            IPropertyGenerator property = FindProperty(path);
            return property.GetListValue(index);
        }

        /// <summary>
        /// Sets a value in a list.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void SetValue(string[] path, int index, object value)
        {
            IPropertyGenerator property = FindProperty(path);
            // As with SetValue, the old item is captured before it is overwritten so that rollback
            // can restore it.
            object prevValue = property.GetListValue(index);
            property.SetListValue(index, value);

            // Record the command.
            PushCommand(new SetValueCommand(this, path, prevValue, index));
        }

        /// <summary>
        /// Adds a value to a list. Returns the index.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public int AddValue(string[] path, string itemType)
        {
            IPropertyGenerator property = FindProperty(path);
            // The index that AddListValue returns is recorded, not the list length. Rollback
            // removes exactly the item that was added.
            int result = property.AddListValue(itemType);

            // Record the command.
            PushCommand(new AddValueCommand(this, path, result));
            return result;
        }

        /// <summary>
        /// Inserts a list value at a given index.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="index"></param>
        /// <param name="itemType"></param>
        public int InsertValue(string[] path, int index, string itemType)
        {
            IPropertyGenerator property = FindProperty(path);
            int inserted = property.InsertListValue(index, itemType);

            // Add a command object for the undo method. Note that this command is identical to the AddValue command (we only need to
            // delete this item to get the original list).
            PushCommand(new AddValueCommand(this, path, inserted));
            return inserted;
        }

        /// <summary>
        /// Removes a value from a list at the given index.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="index"></param>
        public void RemoveValue(string[] path, int index)
        {
            IPropertyGenerator property = FindProperty(path);
            // The removed item is captured before removal so that rollback can put it back at the
            // same index.
            object prevValue = property.GetListValue(index);
            property.RemoveListValue(index);

            // Record the command.
            PushCommand(new RemoveValueCommand(this, path, index, prevValue));
        }

        /// <summary>
        /// Moves the given list value up. Returns the index of the moved value, or -1 if no move was done.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public int MoveValueUp(string[] path, int index)
        {
            IPropertyGenerator property = FindProperty(path);
            int result = property.MoveListItemUp(index);

            // Record the command.
            if(result != -1) PushCommand(new MoveValueUpCommand(this, path, index));
            return result;
        }

        /// <summary>
        /// Moves a given list item down. Returns the new index, or -1 if no move was applied.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public int MoveValueDown(string[] path, int index)
        {
            IPropertyGenerator property = FindProperty(path);
            int result = property.MoveListItemDown(index);

            // Record the command.
            if(result != -1) PushCommand(new MoveValueDownCommand(this, path, result));
            return result;
        }

        /// <summary>
        /// Gets invalid reasons.
        /// </summary>
        /// <returns></returns>
        public virtual ValidationIssue[] GetInvalidReasons()
        {
            CheckRootGenerator();
            return GetInvalidReasons(root);
        }

        /// <summary>
        /// Gets the invalid reasons of an item on any path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public virtual ValidationIssue[] GetInvalidReasons(string[] path)
        {
            // Unlike the other overload, this one does not call CheckRootGenerator first. When
            // called before the root is set or after disposal, root is null here.
            IGenerator item = root.Navigate(path, true);
            return GetInvalidReasons(item);
        }

        /// <summary>
        /// Gets the invalid reasons under a certain generator item, including the item itself.
        /// </summary>
        /// <returns></returns>
        private ValidationIssue[] GetInvalidReasons(IGenerator root)
        {
            List<ValidationIssue> result = new List<ValidationIssue>();
            Queue<IGenerator> queue = new Queue<IGenerator>();

            // The tree is walked breadth-first from the given generator, so that generator's own
            // issues come first.
            queue.Enqueue(root);
            while(queue.Count > 0)
            {
                IGenerator generator = queue.Dequeue();

                // If it is a property generator with issues, transform them.
                if(generator is IPropertyGenerator)
                {
                    result.AddRange(
                        from vi in ((IPropertyGenerator)generator).ValidationIssues ?? new ValidationIssue[0]
                        select TransformValidationIssue(vi, generator));
                }

                // If we have children, queue them as well.
                if(generator is ICategoryGenerator)
                {
                    // Children are queued whether or not they are visible, so hidden properties
                    // still report issues.
                    foreach(var g in ((ICategoryGenerator)generator).Children ?? new IGenerator[0]) queue.Enqueue(g);
                }
            }

            // Invalidate all issues.
            // This way any issues collected from the context provider (that will *definitely* be online validated again) will be withdrawn.
            ValidationEngine.InvalidateAll();

            // Return.
            return result.ToArray();
        }

        /// <summary>
        /// Transforms a validation issue.
        /// </summary>
        /// <param name="issue"></param>
        /// <returns></returns>
        private ValidationIssue TransformValidationIssue(ValidationIssue issue, IGenerator generator)
        {
            // Set source equal to the context ID and transform the path as required.
            issue.Source = ContextID;
            // Issues are changed in place, not copied, so the generator's own ValidationIssue
            // objects get the new Source and path. For example, path {"General","Name"} becomes
            // "General\Name".
            issue.ReferenceProperty = string.Join("\\", generator.GetPath() ?? new string[0]);
            return issue;
        }

        /// <summary>
        /// Raised when an edit operation is complete.
        /// </summary>
        public event ContextProviderEditCompleteEventHandler BeforeEditComplete;

        /// <summary>
        /// Raised after the edits are complete.
        /// </summary>
        public event ContextProviderEditCompleteEventHandler AfterEditComplete;

        /// <summary>
        /// Raised when a context provider's node has changed.
        /// </summary>
        public event ContextProviderEventHandler NodeChanged;

        /// <summary>
        /// Raised when the context provider is about to submit changes.
        /// </summary>
        public event SimpleContextProviderEventHandler BeforeSubmit;

        /// <summary>
        /// Handles structure changes for the generator.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnGeneratorStructureChanged(object sender, CategoryGeneratorEventArgs args)
        {
            // If item is not visible, ignore it.
            if(!args.Generator.IsVisible) return;

            // Raise the node changed event.
            OnNodeChanged(args.EventType, args.Generator);
        }

        /// <summary>
        /// Handles property value changes for the generator.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnGeneratorPropertyValueChanged(object sender, PropertyGeneratorEventArgs args)
        {
            OnNodeChanged(ContextProviderEventType.Update, args.Property);
        }

        /// <summary>
        /// Called when the generator changes; checks whether properties are changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGeneratorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // We also need to track when properties change. This is because when a new context provider is created, we need to check all
            // properties once for visibility status; this may raise a PropertyChanged event (but not a structure changed event). In this
            // case we need to indicate an Add event.
            if(sender is IGenerator && e.PropertyName == "IsVisible" && ((IGenerator)sender).IsChildOf(root))
            {
                // Add an entity if it became visible.
                IGenerator g = (IGenerator)sender;

                // ReSharper disable once PossibleNullReferenceException
                // (completely wrong ReSharper detection)
                if(g.IsVisible)
                {
                    // Only if all parents are visible...
                    bool result = true;
                    // A generator that becomes visible under a hidden ancestor is not announced,
                    // because the UI has no node to add it under.
                    for(ICategoryGenerator parent = g.Parent; parent != null; parent = parent.Parent)
                    {
                        if(!parent.IsVisible)
                        {
                            result = false;
                            break;
                        }
                    }
                    // Add event (an update will not be received, as this event is not received via the event handler for property value changes).
                    if(result) OnNodeChanged(ContextProviderEventType.Add, g);
                }
                else
                {
                    // Remove an entity if it became invisible.
                    bool result = true;
                    // A generator that is hidden under an already hidden ancestor is not
                    // announced, because its node is already gone from the UI.
                    for(ICategoryGenerator parent = g.Parent; parent != null; parent = parent.Parent)
                    {
                        if(!parent.IsVisible)
                        {
                            result = false;
                            break;
                        }
                    }
                    // Remove event.
                    if(result) OnNodeChanged(ContextProviderEventType.Delete, g);
                }
            }
        }

        /// <summary>
        /// Raised when the node has changed.
        /// </summary>
        /// <param name="eventType"> the event type; Add, Delete or Update</param>
        /// <param name="generator"> the node that has changed</param>
        internal virtual void OnNodeChanged(ContextProviderEventType eventType, IGenerator generator)
        {
            // Changes to the root itself are never raised, since the root has no node of its own.
            if(NodeChanged != null && generator != root)
            {
                // Once an edit completion type is set, all node notifications stop, including
                // those caused by the rollback in Cancel during a Canceled completion.
                if(completed != null) return;

                // Indicate property changed.
                NodeChanged(this, new ContextProviderEventArgs(eventType, generator.GetPath(), ConvertGeneratorToNode(eventType, generator)));
            }
        }

        #region Dispose Pattern

        /// <summary>
        /// Finalizes this instance.
        /// </summary>
        ~GeneratorBasedContextProvider()
        {
            Dispose(false);
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing routing. Derived classes should override this if they need to do work on disposing.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Disposal also runs from the finalizer, where disposing is false, and it touches the
            // root either way.
            if(root != null)
            {
                if(root is IDisposable) ((IDisposable)root).Dispose();
                root.PropertyChanged -= OnGeneratorPropertyChanged;
                root.PropertyValueChanged -= OnGeneratorPropertyValueChanged;
                root.StructureChanged -= OnGeneratorStructureChanged;
                root = null;
            }
            // Setting disposed makes EditComplete a no-op. Calls that need the root fail in
            // CheckRootGenerator, because root is now null.
            disposed = true;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Pushes a command on the command stack (if any).
        /// </summary>
        /// <param name="command"></param>
        protected virtual void PushCommand(IContextProviderCommand command)
        {
            // Nothing is recorded when cancellation is not supported, or while a rollback is
            // running. Without the isCanceling check, each Rollback call would push new commands
            // onto the stack being emptied.
            if(!CanCancel() || isCanceling) return;
            if(commands == null) commands = new Stack<IContextProviderCommand>();
            commands.Push(command);
        }

        /// <summary>
        /// Called by the editor when cancelled.
        /// </summary>
        public virtual void Cancel()
        {
            if(!CanCancel()) throw new NotSupportedException();
            if(commands == null) return;

            // Pop all until the command stack is empty.
            try
            {
                // Indicate that we are canceling.
                isCanceling = true;

                // Commands are popped newest first, so each rollback runs against the state its
                // own command left behind.
                while(commands.Count > 0)
                {
                    IContextProviderCommand command = commands.Pop();
                    if(command != null) command.Rollback();
                }
            }
            catch(Exception ex)
            {
                log.LogException(this, ex);
            }
            finally
            {
                // The stack is set to null, not cleared, so PushCommand makes a new one for any
                // later edits.
                commands = null;
                isCanceling = false;
            }
        }

        /// <summary>
        /// Commits the changes.
        /// </summary>
        public virtual void CommitChanges()
        {
            if(!CanCancel()) throw new NotSupportedException();
            // Committing only forgets the undo history. Generator values were already written when
            // each edit was made.
            commands?.Clear();
        }

        /// <summary>
        /// Returns whether this context provider supports cancellations.
        /// </summary>
        /// <remarks>
        ///	Context providers that return true should have the following additional features:<br/>	
        ///	- During <see cref="IContextProvider.EditComplete(EditCompleteType, String, int)"/> calls, no changes to the object -- for both the 
        ///	list and the items within them -- should be made. Also, any calls to <see cref="IContextProvider.GetValue(String[])"/> or <see cref="IContextProvider.GetValue(String[], int)"/> (all overloads)
        ///	after the completion event is submitted must return the original value, and not the new value.<br/>
        ///	- The <see cref="IContextProvider.Cancel()"/> method performs a roll-back to the previous context of the object. This roll-back should also remove 
        ///	any items added to sub-lists via (for example) a call to <see cref="IContextProvider.AddValue(String[], string)">AddValue</see>.<br/>
        /// </remarks>
        /// <returns></returns>
        public virtual bool CanCancel()
        {
            // Cancellation not supported by default.
            return false;
        }

        #endregion

        /// <summary>
        /// Gets the internal log.
        /// </summary>
        private static Log log = new Log("GeneratorBasedContextProvider");

        #region Edit Complete

        /// <summary>
        /// Notifies the store that the properties editing is complete.
        /// </summary>
        /// <param name="completeType"> whether the action was cancelled or succeeded.</param>
        public void EditComplete(EditCompleteType completeType)
        {
            // Only the first completion takes effect. Later calls, and calls after Dispose, return
            // silently instead of throwing.
            if(completed != null || disposed) return;
            CheckRootGenerator();

            // The rollback runs before the Before event, so subscribers see the restored values.
            if(CanCancel() && completeType == EditCompleteType.Canceled) Cancel();
            // OnBeforeEditComplete sets completed. From then on NodeChanged stays silent, and
            // InternalEditComplete and the After event run in that state.
            OnBeforeEditComplete(completeType);
            InternalEditComplete(completeType);
            OnAfterEditComplete(completeType);

            // Dispose of the root generator if support for this exists.
            // This can only be done here (after EditComplete) because disposing the root generator will dispose of all child generators
            // and unlock all context providers in these generator trees.
            if(root != null && root is IDisposable) ((IDisposable)root).Dispose();
        }

        /// <summary>
        /// Occurs before edit completion; default implementation handles raising the relevant event.
        /// </summary>
        /// <param name="completeType"></param>
        protected virtual void OnBeforeEditComplete(EditCompleteType completeType)
        {
            // Raise the event.
            if(BeforeEditComplete != null) BeforeEditComplete(this, new ContextProviderEditCompleteEventArgs(completeType));
            else OnBeforeEditCompleteNoSubscribers(completeType);

            // Set the marker -- context is no longer usable.
            completed = completeType;
        }

        /// <summary>
        /// Called when BeforeEditComplete is invoked but no subscribers exist.
        /// </summary>
        /// <param name="completeType"></param>
        protected virtual void OnBeforeEditCompleteNoSubscribers(EditCompleteType completeType)
        {
        }

        /// <summary>
        /// Occurs after edit completion event; default implementation handles raising the relevant event.
        /// </summary>
        /// <param name="completeType"></param>
        protected virtual void OnAfterEditComplete(EditCompleteType completeType)
        {
            // Raise the event.
            if(AfterEditComplete != null) AfterEditComplete(this, new ContextProviderEditCompleteEventArgs(completeType));
            else OnAfterEditCompleteNoSubscribers(completeType);
        }

        /// <summary>
        /// Called when AfterEditComplete is invoked but no subscribers exist.
        /// </summary>
        /// <param name="completeType"></param>
        protected virtual void OnAfterEditCompleteNoSubscribers(EditCompleteType completeType)
        {
        }

        /// <summary>
        /// Completes edit.
        /// </summary>
        /// <param name="completeType"></param>
        protected virtual void InternalEditComplete(EditCompleteType completeType)
        {
            // Propagate to all children contexts
            root?.CompleteAllSubContexts(completeType);
        }

        /// <summary>
        /// Completes edit of a value
        /// </summary>
        /// <param name="completeType"> the type of edit completion (committed or canceled)</param>
        /// <param name="path"> the path of the property</param>
        public void EditComplete(EditCompleteType completeType, string[] path)
        {
            IPropertyGenerator gen = FindProperty(path);
            gen.CompleteValueContext(completeType);
        }

        /// <summary>
        /// Completes edit of the given list within the path; the given path must point to a list.
        /// </summary>
        /// <param name="completeType"> the type of edit completion (committed or canceled)</param>
        /// <param name="path"> the path of the <b>property</b> (and not item) to whose list the given index belongs</param>
        /// <param name="index"> the index of the set-value complete</param>
        public void EditComplete(EditCompleteType completeType, string[] path, int index)
        {
            IPropertyGenerator gen = FindProperty(path);
            gen.CompleteListItemContext(index, completeType);
        }

        #endregion

        #region Submit

        /// <summary>
        /// Submits the changes made to this context provider.
        /// </summary>
        public virtual void Submit()
        {
            CheckRootGenerator();
            // BeforeSubmit is raised before the root submits, so handlers can still change values
            // that will be included.
            if(BeforeSubmit != null) BeforeSubmit(this);
            root.Submit();
        }

        #endregion

        #region Others

        /// <summary>
        /// Creates the context for the given property.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public IContextProvider CreateContextForProperty(string[] path)
        {
            IPropertyGenerator gen = FindProperty(path);
            return gen.CreateValueContext(this);
        }

        /// <summary>
        /// Creates the context for the given property at a certain index.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public IContextProvider CreateContextForProperty(string[] path, int index)
        {
            IPropertyGenerator gen = FindProperty(path);
            return gen.CreateListItemContext(this, index);
        }

        /// <summary>
        /// Adds an item to a list-type property and returns its own context.<br/>
        /// The default behavior is to call AddItem and then call <see cref="IContextProvider.CreateContextForProperty(string[],int)"/> with the index returned.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public IContextProvider AddValueAndCreateContext(string[] path, string itemType)
        {
            IPropertyGenerator gen = FindProperty(path);
            // As with AddValue, the add is pushed as a command, so Cancel removes this item.
            int index = gen.AddListValue(itemType);
            PushCommand(new AddValueCommand(this, path, index));
            return gen.CreateListItemContext(this, index);
        }

        /// <summary>
        /// Gets the editor configuration value for the property at the given path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public IDictionary<string, object> GetEditorConfigurationValue(string[] path)
        {
            IPropertyGenerator gen = FindProperty(path);
            return gen.EditorData;
        }

        /// <summary>
        /// Gets a sub-key of the editor configuration value at the given path.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <param name="dataKey"></param>
        /// <returns></returns>
        public T GetEditorConfigurationValue<T>(string[] path, string dataKey)
        {
            object obj = GetEditorConfigurationValue(path, dataKey);
            // A missing key, a null value or a value of another type all return default(T). For a
            // value type, 0 cannot be told apart from an absent key.
            return obj is T ? (T)obj : default(T);
        }

        /// <summary>
        /// Gets a sub-key of the editor configuration value at the given path.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="dataKey"></param>
        /// <returns></returns>
        public object GetEditorConfigurationValue(string[] path, string dataKey)
        {
            IDictionary<string, object> data = GetEditorConfigurationValue(path);
            object result;
            // This assumes EditorData is never null. A generator that returns null makes
            // TryGetValue throw.
            if(data.TryGetValue(dataKey, out result)) return result;
            return null;
        }

        #endregion

        #region Do not use

        /// <summary>
        /// Gets the object editors for this context provider.
        /// </summary>
        /// <returns></returns>
        public virtual ObjectEditorInformation GetObjectEditors()
        {
            return null;
        }

        /// <summary>
        /// Gets whether this provider is async or not.<br/>
        /// Async providers are stateful and can be submitted multiple times.
        /// </summary>
        public virtual bool IsAsync
        {
            get { return false; }
        }

        #endregion
    }

    /// <summary>
    /// A data object that holds help data.
    /// </summary>
    [DataContract]
    public sealed class HelpData
    {
        /// <summary>
        /// Create a HelpData object with the IsEmpty flag set to true by default
        /// </summary>
        public HelpData() : this(true)
        {
            
        }

        #region sets IsEmpty to false
        /// <summary>
        /// Creates a HelpData object with the given values.
        /// </summary>
        /// <param name="shortHelp"></param>
        /// <param name="longHelp"></param>
        /// <param name="urlToExternalHelp"></param>
        /// <param name="linkName"></param>
        internal HelpData(string shortHelp, string longHelp, string urlToExternalHelp, string linkName)
        {
            this.shortHelp = shortHelp;
            this.longHelp = longHelp;
            this.urlToExternalHelp = urlToExternalHelp;
            this.linkName = linkName;
        }
        #endregion

        #region sets IsEmpty to value passed ***MUST BE INTERNAL TO AVOID DATACONTRACT SERIALIZATION EXCEPTION FOR NETWORKED GETS***
        /// <summary>
        /// The parameterless constructor goes through this one, so a new HelpData starts with
        /// IsEmpty true.
        /// </summary>
        internal HelpData(bool isEmpty)
        {
            this.isEmpty = isEmpty;
        }
        #endregion

        private string shortHelp;
        private string longHelp;
        private string urlToExternalHelp;
        private string linkName;
        private bool isEmpty;
        private bool deserializing;

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            deserializing = true;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            deserializing = false;
        }

        /// <summary>
        /// Checks if the object has been changed since instantiated
        /// </summary>
        [DataMember]
        public bool IsEmpty
        {
            get { return isEmpty; }
            set { isEmpty = value; }
        }

        /// <summary>
        /// Gets or sets the short help text.
        /// </summary>
        [DataMember]
        public string ShortHelp
        {
            get { return shortHelp; }
            set
            {
                shortHelp = value;
                // Setting any text property, even to null, clears IsEmpty, because it tracks
                // assignment rather than content.
                if(!deserializing) IsEmpty = false;
            }
        }

        /// <summary>
        /// Gets or sets the long help text.
        /// </summary>
        [DataMember]
        public string LongHelp
        {
            get { return longHelp; }
            set
            {
                longHelp = value;
                if(!deserializing) IsEmpty = false;
            }
        }

        /// <summary>
        /// Gets or sets the URL to external help.
        /// </summary>
        [DataMember]
        public string UrlToExternalHelp
        {
            get { return urlToExternalHelp; }
            set
            {
                urlToExternalHelp = value;
                if(!deserializing) IsEmpty = false;
            }
        }

        /// <summary>
        /// Gets or sets the name of the external help link.
        /// </summary>
        [DataMember]
        public string LinkName
        {
            get { return linkName; }
            set
            {
                linkName = value;
                if(!deserializing) IsEmpty = false;
            }
        }
    }
}
