/*
 * Keeps one node in a tree of generators: a labelled category that holds child generators, passes
 * edit completion and submission down to them and bubbles their events up. Add checks ownership
 * and cycles, sets the child's Parent and subscribes to its value, structure and property-change
 * events, and Remove undoes those steps. Visibility is derived rather than set on its own: it is
 * true while any child is visible, and it is recomputed on add, on remove and when a child's
 * IsVisible changes. Changes to a child's SortKey or Label surface as Update structure events, so
 * listeners on one category see its whole subtree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    public abstract class CategoryGeneratorBase : ICategoryGenerator, IGenerator, INotifyPropertyChanged, ICategoryGeneratorEx, IDisposable
    {
        /// <summary>
        /// SortKey starts at -1 until a caller assigns an order.
        /// </summary>
        private int sortKey = -1;
        private List<IGenerator> children = new List<IGenerator>();
        private bool isVisible;

        protected CategoryGeneratorBase(string label)
        {
            Label = label ?? String.Empty;
            IsPopupEditor = false;
            IsInitiallyCollapsed = false;
        }

        public ICategoryGenerator Parent { get; set; }
        /// <summary>
        /// Returns a copy, so a caller iterating it is unaffected by later Add or Remove calls.
        /// </summary>
        public IGenerator[] Children { get { return this.children.ToArray(); } }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                // An equal value raises no PropertyChanged, which also keeps a repeated visibility
                // recomputation from re-notifying parents.
                if (isVisible == value) return; //no change
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public virtual void CompleteAllSubContexts(EditCompleteType completeType)
        {
            // Iterates a snapshot, so a child that changes the collection while completing does
            // not break the loop.
            foreach (IGenerator child in this.children.ToArray())
            {
                if(child != null)
                    child.CompleteAllSubContexts(completeType);
            }
        }
        public virtual void Submit()
        {
            foreach (IGenerator child in this.children.ToArray())
            {
                if (child != null)
                    child.Submit();
            }
        }

        public event PropertyGeneratorEventHandler PropertyValueChanged;
        public event CategoryGeneratorEventHandler StructureChanged;
        protected virtual void OnPropertyValueChanged(IPropertyGenerator property)
        {
            if (this.PropertyValueChanged != null) this.PropertyValueChanged(this, new PropertyGeneratorEventArgs(property));
        }
        protected virtual void OnStructureChanged(CategoryGeneratorEventArgs args)
        {
            if (this.StructureChanged != null) this.StructureChanged(this, args);
        }
        private void OnStructureChanged(IGenerator generator, ContextProviderEventType eventType)
        {
            this.OnStructureChanged(new CategoryGeneratorEventArgs(generator, eventType));
        }

        public int SortKey
        {
            get { return sortKey; }
            set
            {
                if (sortKey == value) return;
                sortKey = value;
                OnPropertyChanged("SortKey");
            }
        }
        public string Label { get; private set; }
        public bool IsPopupEditor { get; set; }
        public bool IsInitiallyCollapsed { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (this.PropertyChanged != null) this.PropertyChanged(sender, args);
        }

        protected void Add(IGenerator generator)
        {
            if (generator == null) throw new ArgumentNullException("generator");
            // A generator owned by another category is refused; one already owned by this category
            // and present in the list is a silent no-op.
            if (generator.Parent != null && generator.Parent != this) throw new ArgumentException("Specified generator is already a child of another collection.", "generator");
            if (generator.Parent == this && this.children.Contains(generator)) return;

            // Walks up from this category's Parent; adding any ancestor would make a cycle, so it
            // is rejected.
            for (IGenerator p = Parent; p != null; p = p.Parent)
            {
                if (p == generator) throw new ArgumentException("The specified generator is a parent of the current generator.", "generator");
            }

            // Visibility is computed with the new child counted before it joins the list, so the
            // category already reflects it when StructureChanged fires.
            this.UpdateVisibleState(generator);

            this.children.Add(generator);
            generator.Parent = this;
            this.OnStructureChanged(generator, ContextProviderEventType.Add);

            // Property generators bubble their ValueChanged, and categories bubble both their
            // value and structure events, so events from any depth reach the root.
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

            generator.PropertyChanged += OnGeneratorPropertyChanged;
        }
        protected void Remove(IGenerator generator)
        {
            // A null or unknown generator is ignored, so a second removal does nothing.
            if (generator == null || !this.children.Contains(generator)) return;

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

            this.children.Remove(generator);
            this.OnStructureChanged(generator, ContextProviderEventType.Delete);

            // Visibility is recomputed after removal; removing the last child makes the category
            // invisible because Any over an empty list is false.
            this.UpdateVisibleState();

            // Parent is cleared last, so the generator can be added to another category
            // afterwards.
            generator.Parent = null;
        }
        private void OnGeneratorPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            IGenerator childGenerator = sender as IGenerator;
            if (childGenerator == null)
                return;

            // Order and label changes become Update structure events; an IsVisible change is
            // re-raised with the child as sender and then folded into this category's own
            // visibility.
            if (args.PropertyName == "SortKey" || args.PropertyName == "Label")
                this.OnStructureChanged(childGenerator, ContextProviderEventType.Update);
            else if (args.PropertyName == "IsVisible")
            {
                this.OnPropertyChanged(sender, args);
                this.UpdateVisibleState();
            }
        }
        private void UpdateVisibleState()
        {
            this.UpdateVisibleState(null);
        }
        private void UpdateVisibleState(IGenerator newChild)
        {
            // When newChild is given, the candidate set is the current children plus it; for
            // example, all children invisible and newChild visible yields IsVisible true.
            IEnumerable<IGenerator> children = (newChild == null) ? (this.children ?? new List<IGenerator>()) :
        (this.children ?? new List<IGenerator>()).Concat(new IGenerator[] { newChild });

            this.IsVisible = children.Any(g => g.IsVisible);
        }
        private void OnChildStructureChanged(object sender, CategoryGeneratorEventArgs args)
        {
            this.OnStructureChanged(args);
        }
        private void OnChildPropertyValueChanged(object sender, PropertyGeneratorEventArgs args)
        {
            this.OnPropertyValueChanged(args.Property);
        }

        #region IDisposable Implementation

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~CategoryGeneratorBase()
        {
            this.Dispose(false);
        }
        protected virtual void Dispose(bool disposing)
        {
            // On the finalizer path, where disposing is false, children are left alone; on
            // Dispose, each child that implements IDisposable is disposed from a snapshot.
            if (!disposing) return;
            foreach (IDisposable d in this.children.OfType<IDisposable>().ToArray())
            {
                if(d != null)
                    d.Dispose();
            }
        }

        #endregion
    }
}
