using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// A node of the debug tree: a debugged run, a step of it or an event in it. Each node keeps
    /// its children, when it started and ended, and the values that went in and out.
    /// </summary>
    public abstract class AbstractDebugEntity : IPlatformEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// The children, newest on top.
        /// </summary>
        protected ConcurrentStack<AbstractDebugEntity> ChildrenDataInternal = new ConcurrentStack<AbstractDebugEntity>();

        /// <summary>
        /// The children by their id.
        /// </summary>
        protected ConcurrentDictionary<string, AbstractDebugEntity> CachedChildrenInternal = new ConcurrentDictionary<string, AbstractDebugEntity>();

        /// <summary>
        /// The child added for a key (an element id), so later runs of the element find it.
        /// </summary>
        protected internal ConcurrentDictionary<string, string> childrenIndex = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Every node below this one by its id.
        /// </summary>
        protected internal ConcurrentDictionary<string, AbstractDebugEntity> entityIndex = new ConcurrentDictionary<string, AbstractDebugEntity>();

        private string name;
        private DateTime? end;
        private Tuple<string, DataPair[]>[] outputValues;

        public event PropertyChangedEventHandler PropertyChanged;

        protected AbstractDebugEntity(string name, AbstractDebugEntity parent = null, DateTime? start = null, string id = null)
        {
            this.Id = string.IsNullOrWhiteSpace(id) ? Guid.NewGuid().ToString() : id;
            this.name = name;
            this.Parent = parent;
            this.Start = start ?? DateUtilities.Now();
            this.StoreExtraData = true;
        }

        public string Id { get; private set; }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                InvokePropertyChanged(nameof(Name));
            }
        }

        public AbstractDebugEntity Parent { get; private set; }

        public DateTime Start { get; set; }

        /// <summary>
        /// Null while the node runs. Setting it tells the debug tree that the node ended.
        /// </summary>
        public DateTime? End
        {
            get { return end; }
            set
            {
                end = value;
                InvokePropertyChanged(nameof(End));
                SendUpdateEvent();
            }
        }

        /// <summary>
        /// How long the node ran, or has run so far while it runs.
        /// </summary>
        public TimeSpan Duration
        {
            get { return (End ?? DateUtilities.Now()) - Start; }
        }

        /// <summary>
        /// When false, the node keeps no more children or values than it has.
        /// </summary>
        public bool StoreExtraData { get; set; }

        public DataPair[] InputValues { get; set; }

        /// <summary>
        /// Each outcome taken, with the values it carried out.
        /// </summary>
        public virtual Tuple<string, DataPair[]>[] OutputValues
        {
            get { return outputValues; }
            set
            {
                outputValues = value;
                InvokePropertyChanged(nameof(OutputValues));
            }
        }

        /// <summary>
        /// The first outcome taken, or null.
        /// </summary>
        public string OutputPath
        {
            get { return outputValues?.FirstOrDefault()?.Item1; }
        }

        /// <summary>
        /// The children, oldest first.
        /// </summary>
        public AbstractDebugEntity[] Children
        {
            get { return ChildrenDataInternal.ToArray().Reverse().ToArray(); }
        }

        public int ChildrenCount
        {
            get { return ChildrenDataInternal.Count; }
        }

        /// <summary>
        /// The number of nodes below this one, at any depth.
        /// </summary>
        public int EventCount
        {
            get { return Children.Sum(c => 1 + c.EventCount); }
        }

        /// <summary>
        /// The children that have not ended yet.
        /// </summary>
        public AbstractDebugEntity[] CurrentSteps
        {
            get { return Children.Where(c => !c.End.HasValue).ToArray(); }
        }

        /// <summary>
        /// Whether this node or one below it is an exception.
        /// </summary>
        public bool HasExceptions
        {
            get
            {
                if (this is FlowDebugExceptionItem || this is RuleExceptionEntity || this is RuleStepExceptionEntity)
                    return true;
                return Children.Any(c => c.HasExceptions);
            }
        }

        public virtual T GetFirstChild<T>()
        {
            return Children.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The children, or also every node below them.
        /// </summary>
        public IEnumerable<AbstractDebugData> GetChildren(bool includeDescendants)
        {
            foreach (var child in Children.OfType<AbstractDebugData>())
            {
                yield return child;
                if (includeDescendants)
                {
                    foreach (var descendant in child.GetChildren(true))
                        yield return descendant;
                }
            }
        }

        protected AbstractDebugEntity[] GetChildrenWithoutProcessing()
        {
            return Children;
        }

        internal virtual void AddChild(AbstractDebugEntity child)
        {
            if (child == null)
                return;
            ChildrenDataInternal.Push(child);
            CachedChildrenInternal[child.Id] = child;
            // The new node is findable from here and from every node above.
            for (AbstractDebugEntity ancestor = this; ancestor != null; ancestor = ancestor.Parent)
            {
                ancestor.entityIndex[child.Id] = child;
            }
            OnChildAdded(child);
            SendUpdateEvent();
        }

        protected virtual void OnChildAdded(AbstractDebugEntity child)
        {
        }

        /// <summary>
        /// A node below this one by its id, or null.
        /// </summary>
        internal AbstractDebugEntity FindDescendant(string id)
        {
            AbstractDebugEntity found;
            return entityIndex.TryGetValue(id, out found) ? found : null;
        }

        protected void InvokePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SendUpdateEvent()
        {
            ClientEventsService.SendEvent(DebugDataStorage.GetRootId(this), new DebugTreeUpdateEvent()
            {
                ChildId = this.Id,
                End = this.End,
                Events = this.EventCount,
                HasErrors = this.HasExceptions
            });
        }

        #region IPlatformEntity

        public abstract string GetEntityShortName();

        public abstract string GetEntityDescription();

        public virtual BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }
    }
}
