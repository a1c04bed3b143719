using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Linq;

namespace TorveNor.Design.Properties
{
	public sealed class DynamicObjectContextProvider : GeneratorBasedContextProvider
	{
		/// <summary>
		/// Default category name to use.
		/// </summary>
		internal const string DEFAULT_CATEGORY_NAME = "[Dynamic Data]";

	    #region Properties
		public DynamicObject Target { get; private set; }

        /// <summary>
        /// Starts at 1 while lastValidationVersion starts at 0, so the first request always runs
        /// validation.
        /// </summary>
        private ulong version = 1;
        internal object versionLock = new object();

	    /// <summary>
	    /// Issues are cached per version. Validation runs again only after a property node changes.
	    /// </summary>
	    private ValidationIssue[] cachedValidationIssues;
	    private ulong lastValidationVersion;

	    public event ContextProviderValidationIssuesHandler GetValidationIssuesEvent;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicObjectContextProvider"/> class.
		/// </summary>
		public DynamicObjectContextProvider(DynamicObject target)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			this.Target = target;
			RootGenerator = new DynamicObjectRootCategoryGenerator(this);
		}

		#endregion

		internal void UpdateValues(DataPair[] data) 
		{
			// Updates pass only to the dynamic root generator; any other root ignores them.
			DynamicObjectRootCategoryGenerator root = RootGenerator as DynamicObjectRootCategoryGenerator;
			if (root != null) 
			{
				root.UpdateValues(data); 
			}
		}

		/// <summary>
		/// Gets whether it is safe to cancel.
		/// </summary>
		/// <returns>True if nothing to stop changes from being used internally.</returns>
		public override bool CanCancel()
		{
			return true;
		}

        public delegate ValidationIssue[] ContextProviderValidationIssuesHandler(DynamicObjectContextProvider sender, EventArgs args);

        internal ValidationIssue[] GetVersionedValidationIssues()
        {
            // Double-checked: the outer test skips the lock when the cache is current, and the
            // inner test repeats it under the lock.
            if (this.GetValidationIssuesEvent != null && this.version != this.lastValidationVersion)
            {
                lock (this.versionLock)
                {
                    if (this.GetValidationIssuesEvent != null && this.version != this.lastValidationVersion)
                        this.cachedValidationIssues = this.GetValidationIssuesEvent(this, null) ?? new ValidationIssue[0];
                    // The version is marked as seen even if the handler is removed between the two
                    // checks.
                    this.lastValidationVersion = this.version;
                }
            }

            // Clones are returned so callers cannot change the cached issues.
            return (this.cachedValidationIssues ?? new ValidationIssue[0]).Select(vi => vi.Clone()).ToArray();
		}

        internal override void OnNodeChanged(ContextProviderEventType eventType, IGenerator generator)
        {
            // Only property changes invalidate the validation cache; category changes keep it.
            if (generator is IPropertyGenerator)
                this.version++;

            base.OnNodeChanged(eventType, generator);
        }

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
    }
}
