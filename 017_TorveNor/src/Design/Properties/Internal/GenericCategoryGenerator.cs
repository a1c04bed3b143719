/*
 * Holds categories that create nested subcategories on demand from a label path, plus the event
 * data used when a category structure changes. EnsureGenericCategory walks or creates one level
 * per path segment and returns the innermost category.
 */
using System;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
	public class GenericCategoryGenerator : CategoryGeneratorBase
	{
		public GenericCategoryGenerator(String label)
			: base(label)
		{
		}

		public virtual void AddGenerator(IGenerator generator)
		{
			this.Add(generator);
		}

		public virtual void RemoveGenerator(IGenerator generator)
		{
			this.Remove(generator);
		}

		public void RemoveGenerator(String[] path)
		{
			IGenerator generator = this.Navigate(path, false);
			if (generator != null && generator.Parent != null && generator.Parent is GenericCategoryGenerator) { ((GenericCategoryGenerator)generator.Parent).RemoveGenerator(generator); }
		}

		public GenericCategoryGenerator EnsureGenericCategory(String[] path, int sortKey = 0, ContextCategoryNode node = null)
		{
			if ((path == null) || (path.Length == 0))
			{
				// A sort key of -1 means no preference. The key is overwritten only when the
				// current key is -1 or the new key is not -1, so a current key of 5 with an
				// incoming -1 stays 5.
				if ((this.SortKey == -1) || ((this.SortKey != -1) && (sortKey != -1))) { this.SortKey = sortKey; }
				if (node != null)
				{
					this.IsInitiallyCollapsed = node.InitiallyCollapsed;
					// Once the popup editor is turned on, it is never turned off by a later node.
					if (IsPopupEditor == false) { this.IsPopupEditor = node.UsePopupEditor; }
				}				
				return this;
			}

			// Children are matched by label, and the first match is used.
			IGenerator existingGenerator = Children.FirstOrDefault(g => g.Label == path[0]);
			if (existingGenerator == null)
			{
				// Intermediate categories created on the way down get the same sort key as the
				// final one.
				GenericCategoryGenerator newGenerator = new GenericCategoryGenerator(path[0]) { SortKey = sortKey };
				this.AddGenerator(newGenerator);
				return newGenerator.EnsureGenericCategory(path.Skip(1).ToArray(), sortKey, node);
			}

			// A non-category child already using the label blocks the path and causes the
			// exception.
			if (existingGenerator is GenericCategoryGenerator) { return ((GenericCategoryGenerator)existingGenerator).EnsureGenericCategory(path.Skip(1).ToArray(), sortKey, node); }
			else { throw new InvalidOperationException("Generator path conflict."); }
		}
	}


	public sealed class CategoryGeneratorEventArgs : EventArgs
	{
		public IGenerator Generator { get; private set; }
		public ContextProviderEventType EventType { get; private set; }

		public CategoryGeneratorEventArgs(IGenerator generator, ContextProviderEventType eventType)
		{
			this.Generator = generator;
			this.EventType = eventType;
		}
	}
}
