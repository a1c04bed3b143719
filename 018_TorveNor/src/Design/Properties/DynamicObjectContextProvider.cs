using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// A context provider that propertyies for <see cref="DynamicObject"/>s.
	/// </summary>
    public sealed class DynamicObjectContextProvider : GeneratorBasedContextProvider
    {
        /// <summary>
        /// This is the category label used for dynamic data.
        /// </summary>
        internal const string DEFAULT_CATEGORY_NAME = "[Dynamic Data]";

        /// <summary>
        /// Gets a value indicating whether this <see cref="DynamicObjectContextProvider"/> is asynchronous.
        /// </summary>
        /// <value>
	    /// <c>true</c> if asynchronous; otherwise, <c>false</c>.
	/// </value>
	public override bool IsAsync
	{
		get
		{
			// Property data for dynamic objects is always treated as asynchronous.
			return true;
		}
	}

		/// <summary>
		/// Gets the target object.
		/// </summary>
		/// <value>The target.</value>
		public DynamicObject Target { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicObjectContextProvider"/> class.
		/// </summary>
		/// <param name="target">The target.</param>
		/// <exception cref="System.ArgumentNullException">target</exception>
		public DynamicObjectContextProvider(DynamicObject target)
		{
			// The target is required, because the root generator built next is bound to this
			// provider.
			if (target == null) throw new ArgumentNullException("target");

			Target = target;

			RootGenerator = new DynamicObjectRootCategoryGenerator(this);
		}

		internal void UpdateValues(DataPair[] data)
		{
			// Values are forwarded only when the root generator is the dynamic-object generator.
			// Otherwise the call does nothing.
			var gen = RootGenerator as DynamicObjectRootCategoryGenerator;
			if (gen != null)
			gen.UpdateValues(data);
		}

        public override bool CanCancel()
        {
	        // The dialog for dynamic objects can always be cancelled.
	        return true;
        }
    }
}
