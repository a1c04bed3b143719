/*
 * CategoryGeneratorBase keeps an ordered tree of generators: Add links a child, sets its Parent
 * and subscribes to its events, and Remove undoes each step. Child value changes and nested
 * structure changes are raised again from this category, so a root sees every change below it.
 * IsVisible is derived: a category is visible exactly when at least one child is visible.
 * CompositeRootCategoryGenerator builds on GenericCategoryGenerator and keeps one
 * WrapperRootCategoryGenerator per category name, each wrapping the providers it was created with.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
	/// <summary>
	/// Base implementation for <see cref="ICategoryGenerator"/> implementations.
	/// </summary>
	public abstract class CategoryGeneratorBase : ICategoryGenerator, ICategoryGeneratorEx, IDisposable
	{
		#region members
		/// <summary>
		/// Starts false and is recomputed on every Add, Remove and child IsVisible change, so an
		/// empty category stays hidden.
		/// </summary>
		private bool isVisible;
		/// <summary>
		/// Stays -1 until a caller assigns a sort key.
		/// </summary>
		private int sortKey = -1;
		/// <summary>
		/// Holds children in insertion order; only Add and Remove change it.
		/// </summary>
		private List<IGenerator> children = new List<IGenerator>();
		#endregion members

		#region constructors
        protected CategoryGeneratorBase(string label)
		{
            this.Label = label ?? string.Empty;
			this.IsPopupEditor = false;
			this.IsInitiallyCollapsed = false;
		}
		#endregion constructors

		#region public properties
		public ICategoryGenerator Parent { get; set; }
		/// <summary>
		/// Returns a new array on each read, so callers cannot change the child list through it.
		/// </summary>
		public IGenerator[] Children { get { return children.ToArray(); } }

		public bool IsVisible
		{
			get { return isVisible; }
			set
			{
				// Assigning the current value raises nothing, so recomputing an unchanged
				// visibility sends no extra PropertyChanged.
				if (isVisible == value) return;
				isVisible = value;
				OnPropertyChanged("IsVisible");
			}
		}
		#endregion public properties

		#region public events
		public event PropertyGeneratorEventHandler PropertyValueChanged;
		public event CategoryGeneratorEventHandler StructureChanged;
		#endregion public events

		#region protected methods
		protected virtual void OnPropertyValueChanged(IPropertyGenerator property)
		{
			if (PropertyValueChanged != null) PropertyValueChanged(this, new PropertyGeneratorEventArgs(property));
		}
		protected virtual void OnStructureChanged(CategoryGeneratorEventArgs args)
		{
			if (StructureChanged != null) StructureChanged(this, args);
		}
		private void OnStructureChanged(IGenerator generator, ContextProviderEventType eventType)
		{
			OnStructureChanged(new CategoryGeneratorEventArgs(generator, eventType));
		}
		#endregion protected methods

		#region ICategoryGenerator Members
		public int SortKey
		{
			get { return sortKey; }
            set
            {
                if (sortKey == value)
                    return;
                sortKey = value;
                OnPropertyChanged(nameof(SortKey));
            }
		}
		public string Label { get; private set; }
		public bool IsPopupEditor { get; set; }
		public bool IsInitiallyCollapsed { get; set; }
		/// <summary>
		/// Loops over a copy, so the loop is not broken if a child is added or removed while it
		/// completes its contexts.
		/// </summary>
		public virtual void CompleteAllSubContexts(EditCompleteType completeType)
		{
			foreach (IGenerator gen in children.ToArray())
				if (gen != null)
					gen.CompleteAllSubContexts(completeType);
		}
        /// <summary>
        /// Loops over a copy for the same reason as CompleteAllSubContexts; null entries are
        /// skipped.
        /// </summary>
        public virtual void Submit()
        {
            foreach (var child in children.ToArray())
                child?.Submit();
        }
		#endregion

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region protected members
		protected void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (PropertyChanged != null)
				PropertyChanged.Invoke(sender, args);
		}
		/// <summary>
		/// Null throws; a generator owned by another parent throws; re-adding an existing child
		/// does nothing; adding any ancestor of this category throws, which keeps the tree free of
		/// cycles.
		/// </summary>
		protected void Add(IGenerator generator)
		{
			if (generator == null)
				throw new System.ArgumentNullException("generator");
			if (generator.Parent != null && generator.Parent != this)
                throw new ArgumentException("Specified generator is already a child of another collection.", nameof(generator));
			if (generator.Parent == this && children.Contains(generator))
				return;
			for (var parent = this.Parent; parent != null; parent = parent.Parent)
				if (parent == generator)
					throw new ArgumentException("The specified generator is a parent of the current generator.", nameof(generator));

			// The child is not in the list yet, so it is passed in to count toward visibility; any
			// IsVisible change is raised before the Add structure event.
			UpdateVisibleState(generator);
			children.Add(generator);
			generator.Parent = this;
			OnStructureChanged(generator, ContextProviderEventType.Add);
			if (generator is IPropertyGenerator)
				((IPropertyGenerator)generator).ValueChanged += OnChildPropertyValueChanged;
			if (generator is ICategoryGenerator)
			{
				ICategoryGenerator catGen = (ICategoryGenerator)generator;
				catGen.PropertyValueChanged += OnChildPropertyValueChanged;
				catGen.StructureChanged += OnChildStructureChanged;
			}
			// Every child is watched for SortKey, Label and IsVisible changes, whatever its
			// generator type.
			generator.PropertyChanged += OnGeneratorPropertyChanged;
		}
		/// <summary>
		/// Null or unknown generators are ignored; the Delete event is raised while
		/// generator.Parent still points here, and Parent is cleared last.
		/// </summary>
		protected void Remove(IGenerator generator)
		{
			if (generator == null || !children.Contains(generator))
				return;
			if (generator is IPropertyGenerator)
				((IPropertyGenerator)generator).ValueChanged -= OnChildPropertyValueChanged;
			if (generator is ICategoryGenerator)
			{
				ICategoryGenerator catGen = (ICategoryGenerator)generator;
				catGen.PropertyValueChanged -= OnChildPropertyValueChanged;
				catGen.StructureChanged -= OnChildStructureChanged;
			}
			generator.PropertyChanged -= OnGeneratorPropertyChanged;
			children.Remove(generator);
			OnStructureChanged(generator, ContextProviderEventType.Delete);
			// Recomputed after the child leaves the list, so removing the last visible child hides
			// this category.
			UpdateVisibleState();
			generator.Parent = null;
	}
		#endregion protected members

		#region private methods
		/// <summary>
		/// SortKey and Label changes are reported as a structure Update; IsVisible is relayed with
		/// the child as sender and then this category's visibility is recomputed; other property
		/// names are ignored.
		/// </summary>
		private void OnGeneratorPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			IGenerator gen = sender as IGenerator;
			if (gen == null) return;
			if (args.PropertyName == "SortKey" || args.PropertyName == "Label")
			{
				OnStructureChanged(gen, ContextProviderEventType.Update);
				return;
			}
			if (args.PropertyName == "IsVisible")
			{
				OnPropertyChanged(sender, args);
				UpdateVisibleState();
			}
		}
		private void UpdateVisibleState()
		{
			UpdateVisibleState(null);
		}
		/// <summary>
		/// Visible if any child, or the new child, is visible; for example, two hidden children
		/// plus a visible newChild gives true, while no children at all gives false.
		/// </summary>
		private void UpdateVisibleState(IGenerator newChild)
		{
			IEnumerable<IGenerator> all = newChild == null ? (IEnumerable<IGenerator>)(children ?? new List<IGenerator>()) :
				(children ?? new List<IGenerator>()).Concat(new[] { newChild });
			this.IsVisible = all.Any(g => g.IsVisible);
		}
		/// <summary>
		/// The child's args are passed on unchanged, so they still name the generator that changed
		/// deep in the tree.
		/// </summary>
		private void OnChildStructureChanged(object sender, CategoryGeneratorEventArgs args)
		{
			OnStructureChanged(args);
		}
		private void OnChildPropertyValueChanged(object sender, PropertyGeneratorEventArgs args)
		{
			OnPropertyValueChanged(args.Property);
		}
		#endregion private methods

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CategoryGeneratorBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only the disposing path reaches the children; the finalizer path does nothing. Children
        /// implementing IDisposable are disposed but stay in the list.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            foreach (var child in this.children.OfType<IDisposable>().ToArray())
                child?.Dispose();
        }
        #endregion
    }

	internal sealed class CompositeRootCategoryGenerator : GenericCategoryGenerator
	{
		internal CompositeRootCategoryGenerator()
			: base(string.Empty)
		{
		}
		/// <summary>
		/// Empty names and null providers throw. If the name already exists with the same provider
		/// nothing happens; with another provider it throws. A new wrapper gets a sort key one
		/// above the current maximum, or 100 for the first child: keys 100 and 105 give 106.
		/// </summary>
		internal void AddProvider(IContextProvider parent, string categoryName, IContextProvider provider)
		{
			if (string.IsNullOrEmpty(categoryName))
				throw new ArgumentNullException(nameof(categoryName));
			if (provider == null)
				throw new System.ArgumentNullException(nameof(provider));
			var generator = this.Children.OfType<WrapperRootCategoryGenerator>().FirstOrDefault(c => c.Label == categoryName);
			if (generator != null)
			{
				if (generator.Providers.Contains(provider))
					return;
				throw new System.InvalidOperationException("Category name already exists.");
			}
			var sortKeys = (Children ?? new IGenerator[0]).Select(g => g.SortKey).ToArray();
			this.AddGenerator(new WrapperRootCategoryGenerator(parent, categoryName, new[] { provider }) { SortKey = sortKeys == null || sortKeys.Length == 0 ? 100 : sortKeys.Max() + 1 });
		}
		/// <summary>
		/// An unknown name is ignored; a null completeType removes the wrapper without completing
		/// its sub-contexts.
		/// </summary>
		internal void RemoveProvider(string categoryName, EditCompleteType? completeType)
		{
			if (string.IsNullOrEmpty(categoryName))
                throw new ArgumentNullException(nameof(categoryName));
			WrapperRootCategoryGenerator generator = this.Children.OfType<WrapperRootCategoryGenerator>().FirstOrDefault(c => c.Label == categoryName);
			if (generator == null)
				return;
			if (completeType != null)
				generator.CompleteAllSubContexts((EditCompleteType)completeType);
			this.RemoveGenerator(generator);
		}
		/// <summary>
		/// Removes each wrapper holding any provider with the given ContextID; the matches are
		/// collected first so removals do not run during the query.
		/// </summary>
		internal void RemoveProviderById(string contextId, EditCompleteType? completeType)
		{
			foreach (var generator in this.Children.OfType<WrapperRootCategoryGenerator>()
				.Where(w => w.Providers.FirstOrDefault(p => p != null && p.ContextID == contextId) != null).ToArray())
			{
				if (generator == null)
					continue;
				if (completeType != null)
					generator.CompleteAllSubContexts((EditCompleteType)completeType);
				this.RemoveGenerator(generator);
			}
        }
		/// <summary>
		/// Gives the first provider of the named wrapper, or null when no wrapper has that label.
		/// </summary>
		internal IContextProvider GetProvider(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("categoryName");
			var generator = this.Children.OfType<WrapperRootCategoryGenerator>().FirstOrDefault(c => c.Label == name);
			if (generator != null)
				return generator.Providers.FirstOrDefault();
			return null;
		}
		public IContextProvider[] Providers
		{
			get
			{
				// Takes the first provider of each wrapper in child order, dropping wrappers whose
				// first provider is null or missing.
				return this.Children.OfType<WrapperRootCategoryGenerator>().Select(g => g.Providers.FirstOrDefault()).Where(p => p != null).ToArray();
			}
		}
	}
}
