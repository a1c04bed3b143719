/*
 * Exposes a tree of category and property generators to an editor as context nodes, with values
 * read and changed by string paths that are resolved from the root generator. A subclass must
 * assign RootGenerator once; until then most calls throw through CheckRootGenerator. Each edit
 * goes through PushCommand, which reports it to the Parent provider and, only when CanCancel
 * returns true, stacks it so Cancel can roll the edits back in reverse order. Events from the root
 * generator are turned into NodeChanged notifications that carry freshly converted nodes.
 * EditComplete runs the before, internal and after steps and records the completion, which then
 * blocks further NodeChanged events and repeat completion unless AutoReset is on.
 */
using TorveNor.Design.Properties.Internal;
using TorveNor.Design.Properties.Internal.Commands;
using TorveNor.ServiceLayer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Design.Properties
{
	public abstract class GeneratorBasedContextProvider : IContextProvider, IDisposable
	{
		ICategoryGenerator root;
		bool rootSet;
		Stack<IContextProviderCommand> commands;
		/// <summary>
		/// Completion type recorded by OnBeforeEditComplete; CompletedType hides it while AutoReset
		/// is true, and Reset clears it.
		/// </summary>
		EditCompleteType? completed;
		List<IContextProvider> ownedContexts;

		private IContextProvider parent = null;
		
		protected GeneratorBasedContextProvider()
		{
			this.ContextID = Guid.NewGuid().ToString();
		}

		protected ICategoryGenerator RootGenerator
		{
			get
			{
				return root;
			}
			set
			{
				if (rootSet)
				{
					throw new InvalidOperationException("You cannot set the root category generator more than once.");
				}
				this.root = value;
				// rootSet becomes true only for a non-null value, so assigning null does not lock
				// the property against a later assignment.
				rootSet = root != null;
				ConnectRootGenerator();
				// Each assignment starts a fresh undo stack, dropping any commands recorded before
				// it.
				commands = new Stack<IContextProviderCommand>();
			}
		}

		/// <summary>
		/// Virtual so that a subclass can add lazy setup that must run before the tree is first
		/// used.
		/// </summary>
		protected virtual void CheckRootGenerator()
		{
			if (root == null)
			{
				throw new InvalidOperationException("Root generator not yet set.");
			}
		}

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

		#region IContextProvider

		public string ContextID { get; set; }

		public ContextNode[] GetRootNodes()
		{
			CheckRootGenerator();
			// Only visible category children of the root become top-level nodes; property
			// generators directly under the root are not returned here.
			ContextNode[] nodes = (from cg in (root.Children ?? new IGenerator[0]).OfType<ICategoryGenerator>()
								   where cg.IsVisible
								   select (ContextNode)new ContextCategoryNode(cg)).ToArray();
			return ProcessNodes(nodes);
		}
		public virtual ContextNode[] ProcessNodes(ContextNode[] nodes)
		{
			return nodes;
		}
		public ContextNode[] GetChildrenNodes(string[] path)
		{
			CheckRootGenerator();
			// Navigate is called with true for its second argument here and in every other path
			// lookup; children of any kind are kept if visible and converted with no event type.
			ContextNode[] nodes = (from g in (root.Navigate<ICategoryGenerator>(path, true).Children ?? new IGenerator[0])
								   where g.IsVisible
								   select ConvertGeneratorToNode(null, g)).ToArray();
			return ProcessNodes(nodes);
		}

		/// <summary>
		/// Optional interfaces fill the extra node fields. Without IPropertyGeneratorWithHeight, or
		/// with a null height, Height stays -1. For a Delete event a list node gets empty label and
		/// ID arrays, so the removed list's items are not read.
		/// </summary>
		private static ContextNode ConvertGeneratorToNode(ContextProviderEventType? eventType, IGenerator generator)
		{
			if (generator is ICategoryGenerator)
			{
				var cg = new ContextCategoryNode((ICategoryGenerator)generator);
				if (generator is ICategoryGeneratorEx)
				{
					var cgex = (ICategoryGeneratorEx)generator;
					cg.InitiallyCollapsed = cgex.IsInitiallyCollapsed;
					cg.UsePopupEditor = cgex.IsPopupEditor;
				}
				return cg;
			}
			else if (generator is IPropertyGenerator)
			{
				var p = (IPropertyGenerator)generator;
				string helpKey = null;
				if (generator is IPropertyGeneratorWithHelpKey)
				{
					var pghk = (IPropertyGeneratorWithHelpKey)generator;
					helpKey = pghk.HelpKey;
				}
				double height = -1;
				if (generator is IPropertyGeneratorWithHeight)
				{
					var pgh = (IPropertyGeneratorWithHeight)generator;
					var ph = pgh.Height;
					if (ph.HasValue)
					{
						height = ph.Value;
					}
				}
				var multiEditProp = generator as IMultiEditPropertyGenerator; 
				bool focus = false;
				if (generator is IPropertyGeneratorWithFocus)
				{
					var pghf = (IPropertyGeneratorWithFocus)generator;
					focus = pghf.Focused;
				}
				if (p.IsList)
				{
					string[] listValues = eventType?.Equals(ContextProviderEventType.Delete) == true ? new string[0] : GetListLabels(p);
					string[] listIDs = eventType?.Equals(ContextProviderEventType.Delete) == true ? new string[0] : GetListIDs(p);
					return new ContextListPropertyNode(p.Label, p.SortKey, p.EditorClassName, p.DisplayLabel, listValues, p.MvcViewName)
					{
						HelpKey = helpKey,
						DisplayLabelPosition = p.DisplayLabelPosition,
						Height = height,
						SetFocus = focus,
						ItemIDs = listIDs,
						SupportsMultiEdit = multiEditProp != null && multiEditProp.SupportsMultiEdit
					};
				}
				else
				{
					return new ContextPropertyNode(p.Label, p.SortKey, p.EditorClassName, p.DisplayLabel, p.MvcViewName)
					{
						HelpKey = helpKey,
						DisplayLabelPosition = p.DisplayLabelPosition,
						Height = height,
						SetFocus = focus,
						SupportsMultiEdit = multiEditProp != null && multiEditProp.SupportsMultiEdit
					};
				}
			}
			throw new InvalidOperationException("Unknown generator type.");
		}

		/// <summary>
		/// Produces one entry per item in the list value, in order. A null item gives "(null)", and
		/// an item that is not an IIdentifiedEntity gives a null ID. A value that is null or not
		/// enumerable gives an empty array.
		/// </summary>
		private static string[] GetListIDs(IPropertyGenerator property)
		{
			if (property == null)
			{
				throw new ArgumentNullException("property");
			}
			if (!property.IsList)
			{
				throw new ArgumentException("Property is not a list property.", "property");
			}
			var val = property.Value;
			if (val == null || !(val is IEnumerable))
			{
				return new string[0];
			}
			var ret = new List<string>();
			foreach (var item in (IEnumerable)val)
			{
				ret.Add(item is null ? "(null)" : GetItemID(item));
			}
			return ret.ToArray();
		}

		private static string GetItemID(object item)
		{
			if (item is null)
				throw new ArgumentNullException("item");

			return item is IIdentifiedEntity entity ? entity.GetEntityId() : null;
		}

		/// <summary>
		/// Same walk as GetListIDs but uses ToString: items a, null, b give ["a", "(null)", "b"].
		/// </summary>
		private static string[] GetListLabels(IPropertyGenerator property)
		{
			if (property == null)
			{
				throw new ArgumentNullException("property");
			}
			if (!property.IsList)
			{
				throw new ArgumentException("Property is not a list property.", "property");
			}
			var val = property.Value;
			if (val == null || !(val is IEnumerable))
			{
				return new string[0];
			}
			var ret = new List<string>();
			foreach (var item in (IEnumerable)val)
			{
				ret.Add(item == null ? "(null)" : item.ToString());
			}
			return ret.ToArray();
		}

		public object GetValue(string[] path)
		{
			var prop = FindProperty(path);
			return prop.Value;
		}
		public void SetValue(string[] path, object value)
		{
			var prop = FindProperty(path);
			var oldValue = prop.Value;
			prop.Value = value;
			// The command stores the value from before the change and a null index, which marks a
			// change to the whole property rather than to one list item.
			PushCommand(new SetValueCommand(this, path, oldValue, null));
		}

		internal IPropertyGenerator FindProperty(string[] path)
		{
			CheckRootGenerator();
			return root.Navigate<IPropertyGenerator>(path, true);
		}

		public object GetValue(string[] path, int index)
		{
			var prop = FindProperty(path);
			return prop.GetListValue(index);
		}
		public void SetValue(string[] path, int index, object value)
		{
			var prop = FindProperty(path);
			var oldValue = prop.GetListValue(index);
			prop.SetListValue(index, value);
			PushCommand(new SetValueCommand(this, path, oldValue, index));
		}

		/// <summary>
		/// The index that AddListValue returns is both stored in the command and returned to the
		/// caller.
		/// </summary>
		public int AddValue(string[] path, string itemType)
		{
			var prop = FindProperty(path);
			int index = prop.AddListValue(itemType);
			PushCommand(new AddValueCommand(this, path, index));
			return index;
		}

		public int InsertValue(string[] path, int index, string itemType)
		{
			var prop = FindProperty(path);
			var ret = prop.InsertListValue(index, itemType);
			PushCommand(new AddValueCommand(this, path, ret));
			return ret;
		}

		public void RemoveValue(string[] path, int index)
		{
			var prop = FindProperty(path);
			// The list value is captured before RemoveListValue runs so that the command holds the
			// items as they were before the removal.
			var oldItems = prop.Value;
			prop.RemoveListValue(index);
			PushCommand(new RemoveValueCommand(this, path, index, oldItems));
		}

		public int MoveValueUp(string[] path, int index)
		{
			var prop = FindProperty(path);
			int ret = prop.MoveListItemUp(index);
			// A result of -1 means nothing moved, so no command is recorded.
			if (ret != -1)
			{
				PushCommand(new MoveValueUpCommand(this, path, index));
			}
			return ret;
		}

		public int MoveValueDown(string[] path, int index)
		{
			var prop = FindProperty(path);
			int ret = prop.MoveListItemDown(index);
			if (ret != -1)
			{
				// Unlike MoveValueUp, the command records the item's position after the move
				// (ret), not the index passed in.
				PushCommand(new MoveValueDownCommand(this, path, ret));
			}
			return ret;
		}
		/// <summary>
		/// Discards the most recent undo command without rolling it back; does nothing when the
		/// stack is empty or was never created.
		/// </summary>
		public void RemoveCommand()
		{
			if (commands != null && commands.Count > 0)
			{
				commands.Pop();
			}
		}

		public virtual ValidationIssue[] GetInvalidReasons()
		{
			CheckRootGenerator();
			return GetInvalidReasons(root);
		}
		public virtual ValidationIssue[] GetInvalidReasons(string[] path)
		{
			var node = root.Navigate(path, true);
			return GetInvalidReasons(node);
		}

		/// <summary>
		/// Walks the subtree breadth first from the given generator and collects the validation
		/// issues of each property generator. Category children are queued, so nested categories
		/// are searched at every depth. For example, a category holding two invalid properties
		/// yields both issues, in child order.
		/// </summary>
		private ValidationIssue[] GetInvalidReasons(IGenerator root)
		{
			var ret = new List<ValidationIssue>();

			var toBeProcessed = new Queue<IGenerator>();
			toBeProcessed.Enqueue(root);
			while (toBeProcessed.Count > 0)
			{
				var gen = toBeProcessed.Dequeue();
				if (gen is IPropertyGenerator)
				{
					ret.AddRange(((IPropertyGenerator)gen).ValidationIssues?.Select(vi => TransformValidationIssue(vi, gen))
						?? new ValidationIssue[0]);
				}
				if (gen is ICategoryGenerator)
				{
					var cgen = (ICategoryGenerator)gen;
					foreach (var nextGen in cgen.Children ?? new IGenerator[0])
					{
						toBeProcessed.Enqueue(nextGen);
					}
				}
			}

			// Runs once after the whole walk has been collected, not once per generator.
			ValidationEngine.InvalidateAll();

			return ret.ToArray();
		}

		/// <summary>
		/// Changes the issue passed in and returns that same object, tagging it with this
		/// provider's ContextID and the generator path joined by backslashes, for example
		/// ["General", "Name"] gives "General\Name".
		/// </summary>
		private ValidationIssue TransformValidationIssue(ValidationIssue issue, IGenerator generator)
		{
			issue.Source = this.ContextID;
			issue.ReferenceProperty = string.Join("\\", (generator.GetPath() ?? new string[0]));
			return issue;

		}

		public virtual bool AutoReset { get; set; }

		/// <summary>
		/// Returns early once a completion has been recorded (and AutoReset is off) or after
		/// disposal, so a second call does nothing. A Canceled completion rolls back stacked
		/// commands first, but only when cancel is supported. Without AutoReset the root generator
		/// is disposed at the end, if it is disposable.
		/// </summary>
		public void EditComplete(EditCompleteType completeType)
		{
			if (CompletedType != null)
				return;
			if (disposed)
				return;
			CheckRootGenerator();
			if (CanCancel() && completeType == EditCompleteType.Canceled)
			{
				this.Cancel();
			}
			OnBeforeEditComplete(completeType);
			InternalEditComplete(completeType);
			OnAfterEditComplete(completeType);
			if (!AutoReset)
			{
				var d = root as IDisposable;
				if (d != null)
				{
					d.Dispose();
				}
			}
		}

		protected virtual void OnBeforeEditComplete(EditCompleteType completeType)
		{
			if (BeforeEditComplete != null)
			{
				this.BeforeEditComplete(this, new ContextProviderEditCompleteEventArgs(completeType));
			}
			else
			{
				OnBeforeEditCompleteNoSubscribers(completeType);
			}
			// The completion is recorded after the Before handlers run, so those handlers still
			// see CompletedType as null.
			this.completed = completeType;
		}

		protected virtual void OnBeforeEditCompleteNoSubscribers(EditCompleteType completeType)
		{
			//Do nothing.
		}

		protected virtual void OnAfterEditComplete(EditCompleteType completeType)
		{
			if (AfterEditComplete != null)
			{
				this.AfterEditComplete(this, new ContextProviderEditCompleteEventArgs(completeType));
			}
			else
			{
				OnAfterEditCompleteNoSubscribers(completeType);
			}
		}

		protected virtual void OnAfterEditCompleteNoSubscribers(EditCompleteType completeType)
		{
			//Do nothing.
		}

		protected virtual void InternalEditComplete(EditCompleteType completeType)
		{
			if (root != null)
			{
				root.CompleteAllSubContexts(completeType);
			}
		}

		/// <summary>
		/// Completes only the sub-context of the property at the path, leaving this provider's own
		/// completion state alone.
		/// </summary>
		public void EditComplete(EditCompleteType completeType, string[] path)
		{
			var node = FindProperty(path);
			node.CompleteValueContext(completeType);
		}

		public void EditComplete(EditCompleteType completeType, string[] path, int index)
		{
			var node = FindProperty(path);
			node.CompleteListItemContext(index, completeType);
		}

		public virtual void Submit()
		{
			CheckRootGenerator();
			if (BeforeSubmit != null)
			{
				BeforeSubmit(this);
			}
			root.Submit();
		}

		public IContextProvider CreateContextForProperty(string[] path)
		{
			var node = FindProperty(path);
			return node.CreateValueContext(this);
		}

		/// <summary>
		/// The item's current value is recorded as a SetValueCommand before the item's sub-context
		/// is opened, so a Cancel here can restore the item after edits made in that sub-context.
		/// </summary>
		public IContextProvider CreateContextForProperty(string[] path, int index)
		{
			var node = FindProperty(path);
			var prevValue = node.GetListValue(index);
			PushCommand(new SetValueCommand(this, path, prevValue, index));
			return node.CreateListItemContext(this, index);
		}

		/// <summary>
		/// Combines AddValue with opening a context on the new item, so a single command covers the
		/// added item.
		/// </summary>
		public IContextProvider AddValueAndCreateContext(string[] path, string itemType)
		{
			var node = FindProperty(path);
			int index = node.AddListValue(itemType);
			PushCommand(new AddValueCommand(this, path, index));
			return node.CreateListItemContext(this, index);
		}

		public IDictionary<string, object> GetEditorConfigurationValue(string[] path)
		{
			return this.FindProperty(path).EditorData;
		}

		public T GetEditorConfigurationValue<T>(string[] path, string dataKey)
		{
			// Returns default(T) when the key is missing or the stored value is not a T.
			return this.GetEditorConfigurationValue(path, dataKey) is T val ? val : default;
		}

		public object GetEditorConfigurationValue(string[] path, string dataKey)
		{
			return this.GetEditorConfigurationValue(path).TryGetValue(dataKey, out var ret) ? ret : null;
		}

		public virtual ObjectEditorInformation GetObjectEditors()
		{
			return null;
		}

		public virtual bool IsAsync => false;

		/// <summary>
		/// With AutoReset on this is always null, so EditComplete can run repeatedly and
		/// NodeChanged keeps firing.
		/// </summary>
		public EditCompleteType? CompletedType
		{
			get
			{
				if (this.AutoReset)
				{
					return null;
				}
				else
				{
					return completed;
				}
			}
		}
		public virtual void Reset()
		{
			this.completed = null;
		}

		#region Events
		public event ContextProviderEditCompleteEventHandler BeforeEditComplete;
		public event ContextProviderEditCompleteEventHandler AfterEditComplete;
		public event ContextProviderEventHandler NodeChanged;
		public event SimpleContextProviderEventHandler BeforeSubmit;
		#endregion
		#endregion

		#region Event handling
		/// <summary>
		/// Structure changes to hidden generators are not reported.
		/// </summary>
		private void OnGeneratorStructureChanged(object sender, CategoryGeneratorEventArgs args)
		{
			if (!args.Generator.IsVisible)
			{
				return;
			}
			OnNodeChanged(args.EventType, args.Generator);
		}

		private void OnGeneratorPropertyValueChanged(object sender, PropertyGeneratorEventArgs args)
		{
			OnNodeChanged(ContextProviderEventType.Update, args.Property);
		}

		/// <summary>
		/// Only IsVisible changes on generators under the root are turned into Add or Delete
		/// events, and only when every ancestor is visible. For example, a property becoming
		/// visible inside a hidden category raises nothing, because it was not shown before and
		/// still is not.
		/// </summary>
		private void OnGeneratorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (sender is IGenerator && e.PropertyName == "IsVisible" && ((IGenerator)sender).IsChildOf(root))
			{
				var gen = (IGenerator)sender;
				if (gen.IsVisible)
				{ //added
					bool visible = true;
					ICategoryGenerator parent = gen.Parent;
					while (parent != null)
					{
						if (!parent.IsVisible)
						{
							visible = false;
							break;
						}
						parent = parent.Parent;
					}
					if (visible)
					{
						OnNodeChanged(ContextProviderEventType.Add, gen);
					}
				}
				else
				{ //deleted
					bool visible = true;
					ICategoryGenerator parent = gen.Parent;
					while (parent != null)
					{
						if (!parent.IsVisible)
						{
							visible = false;
							break;
						}
						parent = parent.Parent;
					}
					if (visible)
					{
						OnNodeChanged(ContextProviderEventType.Delete, gen);
					}
				}
			}
		}

		internal virtual void OnNodeChanged(ContextProviderEventType eventType, IGenerator generator)
		{
			// No event is raised for the root generator itself, when nobody subscribes, or after
			// completion has been recorded.
			if (NodeChanged != null && !ReferenceEquals(generator, root) && !CompletedType.HasValue)
			{
				NodeChanged(this, new ContextProviderEventArgs(eventType, generator.GetPath(), ConvertGeneratorToNode(eventType, generator)));
			}
		}
		#endregion

		#region Owned contexts handling

		/// <summary>
		/// Passes a nested provider's change up the Parent chain; the top provider in the chain
		/// does nothing with it here.
		/// </summary>
		public virtual void OwnedContextValueChanged(IContextProvider contextProvider, IContextProviderCommand command)
		{
			if (this.Parent != null)
			{
				this.Parent.OwnedContextValueChanged(contextProvider, command);
			}
		}

		public IContextProvider Parent
		{
			get
			{
				return this.parent;
			}
			set
			{
				// Only direct self-parenting is rejected; longer cycles through other providers
				// are not checked.
				if (this == value)
					throw new Exception("Cannot set the same context as its own parent");
				this.parent = value;
			}
		}

		/// <summary>
		/// Returns a copy of the list, or null if no owned context was ever added.
		/// </summary>
		public virtual IContextProvider[] OwnedContexts
		{
			get
			{
				if (ownedContexts == null)
					return null;
				else
					return ownedContexts.ToArray();
			}
		}

		public void AddOwnedContext(IContextProvider context)
		{
			if (ownedContexts == null)
			{
				ownedContexts = new List<IContextProvider>();
			}
			ownedContexts.Add(context);
		}

		public void RemoveOwnedContext(IContextProvider context)
		{
			if (ownedContexts == null)
				return;
			ownedContexts.Remove(context);
		}

		#endregion

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~GeneratorBasedContextProvider()
		{
			Dispose(false);
		}

		private bool disposed = false;

		/// <summary>
		/// The root generator is disposed and its handlers removed on the first call only; later
		/// calls just set the flag again.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (root != null)
				{
					IDisposable d = root as IDisposable;
					if (d != null)
					{
						d.Dispose();
					}
					root.PropertyChanged -= OnGeneratorPropertyChanged;
					root.PropertyValueChanged -= OnGeneratorPropertyValueChanged;
					root.StructureChanged -= OnGeneratorStructureChanged;
				}
			}
			disposed = true;
		}

		#region Command pushing + rollbacks
		/// <summary>
		/// The parent is told of every change, but the command is stacked only when cancel is
		/// supported and no rollback is running, so changes made by Rollback are not recorded
		/// again.
		/// </summary>
		protected virtual void PushCommand(IContextProviderCommand command)
		{
			this.ValueChanged(command);
			if (CanCancel() && !isCanceling)
			{
				if (commands == null)
				{
					commands = new Stack<IContextProviderCommand>();
				}
				commands.Push(command);
			}
		}
		private static Log log = new Log("GeneratorBasedContextProvider");
		bool isCanceling;
		/// <summary>
		/// Rolls back commands newest first. If one rollback throws, the error is logged, the
		/// remaining commands are dropped and the stack is cleared.
		/// </summary>
		public virtual void Cancel()
		{
			if (!CanCancel())
				throw new NotSupportedException();
			if (commands != null)
			{
				try
				{
					isCanceling = true;
					while (commands.Count > 0)
					{
						var cmd = commands.Pop();
						if (cmd != null)
							cmd.Rollback();
					}
				}
				catch (Exception ex)
				{
					log.Warn(ex, "Canceling rollback");
				}
				finally
				{
					commands = null;
					isCanceling = false;
				}
			}
		}
		/// <summary>
		/// Clears the stack so a later Cancel has nothing to roll back; the stack object is kept,
		/// unlike in Cancel.
		/// </summary>
		public virtual void CommitChanges()
		{
			if (!CanCancel())
				throw new NotSupportedException();
			if (commands != null)
			{
				commands.Clear();
			}
		}
		/// <summary>
		/// Off by default, which makes Cancel and CommitChanges throw and PushCommand keep no
		/// history.
		/// </summary>
		public virtual bool CanCancel()
		{
			return false; //default not supported
		}

		public virtual void ValueChanged(IContextProviderCommand command)
		{
			if (this.Parent != null)
			{
				this.Parent.OwnedContextValueChanged(this, command);
			}
		}

		#endregion
		
	}
}
