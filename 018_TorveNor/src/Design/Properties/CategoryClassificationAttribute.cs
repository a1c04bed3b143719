using System;
using System.Linq;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// An attribute that allows specification of a path for a property editor.
	/// </summary>
	/// <remarks>
	/// As of 6.2 this attribute handles subcategories as well.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class CategoryClassificationAttribute : Attribute
	{
		/// <summary>
		/// Gets the category path.
		/// </summary>
		/// <value>The category path.</value>
		public string[] Path { get; private set; }

		/// <summary>
		/// Gets the sort key for this category.
		/// </summary>
		/// <value>The sort key for this category.</value>
		public int SortKey { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="CategoryClassificationAttribute"/> class.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <exception cref="System.ArgumentNullException">path</exception>
		/// <exception cref="System.ArgumentException">A category path can't have empty items. - path</exception>
		public CategoryClassificationAttribute(int sortKey, params string[] path)
		{
			// An empty path is rejected the same way as a null one, with ArgumentNullException.
			if (path == null || path.Length == 0) throw new ArgumentNullException("path");
			// Every segment must be non-empty, since each segment names a category level.
			if (path.Any(s => string.IsNullOrEmpty(s))) throw new ArgumentException("A category path can't have empty items.", "path");

			Path = path;
			SortKey = sortKey;
		}

		internal static CategoryClassificationAttribute[] GetAttributes(object target)
		{
			// A null target yields an empty array instead of throwing.
			return target == null ? new CategoryClassificationAttribute[0] : GetAttributes(target.GetType());
		}

		internal static CategoryClassificationAttribute[] GetAttributes(Type type)
		{
			if (type == null) return new CategoryClassificationAttribute[0];

			// Attributes are read from the type and its base classes. The null filtering keeps the
			// result free of null entries.
			return
				(type.GetCustomAttributes(typeof (CategoryClassificationAttribute), true) ?? new object[0]).Where(a => a != null).OfType
					<CategoryClassificationAttribute>().ToArray();
		}
	}

	///<summary>
	/// A base class that allows control over whether or not the category will still be in the dialog.
	///</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public abstract class AbstractCategoryInDialogAttribute : Attribute
	{
		/// <summary>
		/// Gets the category path (allows specification of sub-categories).
		/// </summary>
		/// <value>The category path.</value>
		public string[] Path { get; private set; }

		/// <summary>
		/// Determine whether or not the category will still be in the dialog.
		/// </summary>
		/// <param name="target">The target of the dialog.</param>
		/// <returns></returns>
		public abstract bool IsInDialog(object target);

		/// <summary>
		/// Determine whether or not the category will be collapsed.
		/// </summary>
		/// <param name="target">The target of the dialog.</param>
		/// <returns></returns>
		public abstract bool IsCollapsed(object target);

		/// <summary>
		/// Initializes a new instance of the <see cref="AbstractCategoryInDialogAttribute"/> class.
		/// </summary>
		/// <param name="path">The path.</param>
		public AbstractCategoryInDialogAttribute(string[] path)
		{
			// The path is stored as given, without the null or empty checks that
			// CategoryClassificationAttribute applies.
			Path = path;
		}

		internal static AbstractCategoryInDialogAttribute[] GetAttributes(object target)
		{
			// A null target yields an empty array.
			return target == null ? new AbstractCategoryInDialogAttribute[0] : GetAttributes(target.GetType());
		}

		internal static AbstractCategoryInDialogAttribute[] GetAttributes(Type type)
		{
			if (type == null) return new AbstractCategoryInDialogAttribute[0];

			// This includes inherited attributes and any subclass of
			// AbstractCategoryInDialogAttribute.
			return
				(type.GetCustomAttributes(typeof(AbstractCategoryInDialogAttribute), true) ?? new object[0]).Where(a => a != null).OfType
					<AbstractCategoryInDialogAttribute>().ToArray();
		}
	}

	/// <summary>
	/// An attribute that allows control over whether or not the category will still be in the dialog.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class CategoryInDialogAttribute : AbstractCategoryInDialogAttribute
	{
		/// <summary>
		/// Gets a value indicating whether the category should appear in the dialog.
		/// </summary>
		/// <value><c>true</c> if in dialog; otherwise, <c>false</c>.</value>
		public bool InDialog { get; set; }

		/// <summary>
		/// Gets a value indicating whether the category should start out open or collapsed.
		/// </summary>
		/// <value><c>true</c> if collapsed; otherwise, <c>false</c>.</value>
		public bool Collapsed { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="CategoryInDialogAttribute"/> class.
		/// </summary>
		/// <param name="path">The path where this attribute should appear.</param>
		public CategoryInDialogAttribute(params string[] path) : base(path)
		{
			// By default the category is shown and expanded until the named properties are set.
			InDialog = true;
			Collapsed = false;
		}

		/// <summary>
		/// Determine whether or not the category will still be in the dialog.
		/// </summary>
		/// <param name="target">The target of the dialog.</param>
		/// <returns></returns>
		public override bool IsInDialog(object target)
		{
			// The target is ignored, so the result is fixed by the attribute's settings.
			return InDialog;
		}

		/// <summary>
		/// Determine whether or not the category will be collapsed.
		/// </summary>
		/// <param name="target">The target of the dialog.</param>
		/// <returns></returns>
		public override bool IsCollapsed(object target)
		{
			return Collapsed;
		}
	}

}
