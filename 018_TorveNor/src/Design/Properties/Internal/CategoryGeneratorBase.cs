/*
 * Base class for a category node in a tree of property generators. It owns an ordered list of
 * children and keeps each child's Parent pointing back at it. It relays the children's value,
 * structure and visibility notifications upward as its own events. Its IsVisible is true while any
 * child is visible, and it is recomputed on every add, remove or child IsVisible change.
 * Subclasses add and remove children through Add and Remove, and completion, submission and
 * disposal are fanned out to the children.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    public abstract class CategoryGeneratorBase : ICategoryGenerator, ICategoryGeneratorEx, System.IDisposable
    {
        /// <summary>
        /// Starts at -1 until a subclass or container assigns a real key.
        /// </summary>
        private int sortKey = -1;
        private List<IGenerator> children = new List<IGenerator>();
        private bool isVisible;

        protected CategoryGeneratorBase(string label)
        {
            Label                   = label ?? string.Empty;
            IsPopupEditor           = false;
            IsInitiallyCollapsed    = false;
        }

        #region ICategoryGenerator Members

        public ICategoryGenerator Parent { get; set; }

        /// <summary>
        /// Returns a fresh copy on each read, so callers cannot change the internal list and may
        /// enumerate it while children are added or removed.
        /// </summary>
        public IGenerator[] Children { get { return children.ToArray(); } }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                // Setting the same value again raises no PropertyChanged, so recomputing
                // visibility with an unchanged result stays silent.
                if (isVisible == value)
                    return;

                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public virtual void CompleteAllSubContexts(EditCompleteType completeType)
        {
            // The loop runs over a snapshot so that a child which changes this category's children
            // while completing does not break the enumeration.
            foreach (IGenerator child in children.ToArray())
            {
                if (child == null)
                    continue;

                child.CompleteAllSubContexts(completeType);
            }
        }

        public virtual void Submit()
        {
            foreach (IGenerator child in children.ToArray())
            {
                if (child == null)
                    continue;

                child.Submit();
            }
        }

        public event PropertyGeneratorEventHandler PropertyValueChanged;
        public event CategoryGeneratorEventHandler StructureChanged;

        protected virtual void OnPropertyValueChanged(IPropertyGenerator property)
        {
            if (PropertyValueChanged != null)
                PropertyValueChanged(this, new PropertyGeneratorEventArgs(property));
        }

        protected virtual void OnStructureChanged(CategoryGeneratorEventArgs args)
        {
            if (StructureChanged != null)
                StructureChanged(this, args);
        }

        /// <summary>
        /// Wraps a single child and change kind into event args for the protected overload, which
        /// subclasses may override.
        /// </summary>
        void OnStructureChanged(IGenerator generator, ContextProviderEventType eventType)
        {
            OnStructureChanged(new CategoryGeneratorEventArgs(generator, eventType));
        }

        #endregion

        #region IGenerator Members

        public int SortKey
        {
            get
            {
                return sortKey;
            }
            set
            {
                // Raises PropertyChanged only on a real change; Add and Remove react to a child's
                // SortKey change by raising a structure Update on the parent.
                if (sortKey == value)
                    return;

                sortKey = value;
                OnPropertyChanged("SortKey");
            }
        }

        public string Label { get; private set; }

        public bool IsPopupEditor { get; set; }

        public bool IsInitiallyCollapsed { get; set; }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The sender is passed through, so a forwarded child notification reaches listeners with
        /// the child as sender rather than this category.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, args);
        }

        #endregion

        #region Child Members

        /// <summary>
        /// Checks run in order: null, owned by another category, already a child here (a silent
        /// no-op), then a walk up the Parent chain that rejects any ancestor, because adding one
        /// would create a cycle.
        /// </summary>
        protected void Add(IGenerator generator)
        {
            if (generator == null)
                throw new System.ArgumentNullException("generator");

            if (generator.Parent != null && generator.Parent != this)
                throw new System.ArgumentException("Specified generator is already a child of another collection.", "generator");

            // Already a child.
            if (generator.Parent == this && children.Contains(generator))
                return;

            // Make sure this isn't the parent.
            for (IGenerator it = Parent; it != null; it = it.Parent)
            {
                if (it == generator)
                    throw new System.ArgumentException("The specified generator is a parent of the current generator.", "generator");
            }

            // Visibility is computed with the new child included before it joins the list, so the
            // category is already visible when the Add structure event fires for a visible child.
            UpdateVisibleState(generator);

            children.Add(generator);
            // Parent is set before the Add event, so handlers see the child fully attached.
            generator.Parent = this;
            OnStructureChanged(generator, ContextProviderEventType.Add);

            if (generator is IPropertyGenerator)
            {
                IPropertyGenerator property = (IPropertyGenerator)generator;
                property.ValueChanged += OnChildPropertyValueChanged;
            }

            if (generator is ICategoryGenerator)
            {
                ICategoryGenerator category = (ICategoryGenerator)generator;
                category.PropertyValueChanged += OnChildPropertyValueChanged;
                category.StructureChanged += OnChildStructureChanged;
            }

            // Every child, whatever its kind, is watched for SortKey, Label and IsVisible changes.
            generator.PropertyChanged += OnGeneratorPropertyChanged;
        }

        /// <summary>
        /// Unknown or null generators are ignored. Handlers are detached before the child leaves
        /// the list, so it can no longer raise events through this category.
        /// </summary>
        protected void Remove(IGenerator generator)
        {
            if (generator == null || !children.Contains(generator))
                return;

            if (generator is IPropertyGenerator)
            {
                IPropertyGenerator property = (IPropertyGenerator)generator;
                property.ValueChanged -= OnChildPropertyValueChanged;
            }

            if (generator is ICategoryGenerator)
            {
                ICategoryGenerator category = (ICategoryGenerator)generator;
                category.PropertyValueChanged -= OnChildPropertyValueChanged;
                category.StructureChanged -= OnChildStructureChanged;
            }

            generator.PropertyChanged -= OnGeneratorPropertyChanged;

            children.Remove(generator);
            OnStructureChanged(generator, ContextProviderEventType.Delete);
            // Visibility is recomputed only after removal; if the removed child was the only
            // visible one, this category becomes invisible.
            UpdateVisibleState();

            // Parent is cleared last, so Delete handlers still see the child attached to this
            // category.
            generator.Parent = null;
        }

        void OnGeneratorPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            IGenerator generator = sender as IGenerator;
            if (generator == null)
                return;

            // SortKey and Label changes affect ordering and display, so they are reported as a
            // structure Update rather than as a property change.
            if (args.PropertyName == "SortKey" || args.PropertyName == "Label")
                OnStructureChanged(generator, ContextProviderEventType.Update);
            else if (args.PropertyName == "IsVisible")
            {
                UpdateVisibleState();
                OnPropertyChanged(sender, args); // Expose child's IsVisible property.
            }
        }

        void UpdateVisibleState()
        {
            UpdateVisibleState(null);
        }

        void UpdateVisibleState(IGenerator newChild)
        {
            // The candidate child is appended to the existing children for the check without
            // adding it to the list; with no children and no candidate, Any gives false.
            IEnumerable<IGenerator> childrenToCheck = 
                newChild != null 
                    ? (children ?? new List<IGenerator>()).Concat(new[] { newChild })
                    : (children ?? new List<IGenerator>());

            IsVisible = childrenToCheck.Any(g => g.IsVisible);
        }

        void OnChildStructureChanged(object sender, CategoryGeneratorEventArgs args)
        {
            OnStructureChanged(args); // Expose child incremental structure changes.
        }

        void OnChildPropertyValueChanged(object sender, PropertyGeneratorEventArgs args)
        {
            OnPropertyValueChanged(args.Property); // Expose child property value changes.
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        ~CategoryGeneratorBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only an explicit Dispose cascades, to the children that implement IDisposable; the
        /// finalizer path does nothing, since other objects must not be touched during
        /// finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            foreach (System.IDisposable value in children.OfType<System.IDisposable>().ToArray())
            {
                if (value == null)
                    continue;

                value.Dispose();
            }
        }

        #endregion
    }
}
