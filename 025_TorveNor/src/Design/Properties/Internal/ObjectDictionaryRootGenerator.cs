using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
	/// <summary>
	/// Represents a static root category generator based on a dictionary of values.
	/// </summary>
	internal sealed class ObjectDictionaryRootGenerator : GenericCategoryGenerator
	{
		/// <summary>
		/// Creates a new instance of the ObjectDictionaryRootGenerator class with the specified dictionary of values.
		/// </summary>
		/// <param name="values">The values to use as a basis of generating properties.</param>
		public ObjectDictionaryRootGenerator(System.Collections.Generic.IDictionary<string, object> values)
			: base(string.Empty)
		{
			if (values == null)
				throw new System.ArgumentNullException("values");

			// The public root has an empty label and holds a single "Values" category, which is
			// where the property generators are added.
			AddGenerator(new ObjectDictionaryRootGenerator(values, true));
		}

		/// <summary>
		/// Creates a new instance of the ObjectDictionaryRootGenerator class as a "container" category
		/// for the actual values.
		/// </summary>
		/// <param name="values">The values to use as a basis of generating properties.</param>
		/// <param name="isSecondLevel">This parameter is unused, it's a workaround around defining a protected constructor.</param>
		private ObjectDictionaryRootGenerator(System.Collections.Generic.IDictionary<string, object> values, bool isSecondLevel)
			: base("Values")
		{
			// The flag only separates this constructor from the public one. Passing false is
			// rejected.
			if (!isSecondLevel)
				throw new System.ArgumentException("Invalid value for this parameter.", "isSecondLevel");
			if (values == null)
				throw new System.ArgumentNullException("values");

			int i = 0;
			// The keys are sorted by ordinal comparison, and each one's position in that order
			// becomes its sort key, so the display order does not depend on the dictionary's own
			// ordering.
			foreach (string key in values.Keys.OrderBy(x => x))
			{
        AddGenerator(new ObjectDictionaryPropertyGenerator(values, key, i++));
			}
		}
	}
}
