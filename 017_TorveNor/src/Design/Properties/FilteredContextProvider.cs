using TorveNor.Design.Properties.Internal;
using System;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// Shows a filtered view of another provider. Commit, cancel and the cancel check all go to the
	/// wrapped provider, not to this one.
	/// </summary>
	public sealed class FilteredContextProvider : GeneratorBasedContextProvider
	{
		#region Properties
		public IContextProvider WrappedContext { get; private set; }

	    /// <summary>
	    /// Gets or sets a value indicating whether we are automatically resetting the wrapped context upon edit complete.
	    /// </summary>
	    public bool CompleteWrappedContext { get; set; }
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FilteredContextProvider"/> class.
		/// </summary>
		public FilteredContextProvider(Func<IContextProvider, string[], bool> filter, IContextProvider provider, bool filterOnlyPropertyNodes = false)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");

			this.WrappedContext = provider;
			// The filter is given the provider and a string array per node. With
			// filterOnlyPropertyNodes, categories are kept and only property nodes are filtered.
			RootGenerator = new FilteredRootCategoryGenerator(filter, provider, filterOnlyPropertyNodes);
		    // Defaults to true, so finishing an edit here also finishes the edit on the wrapped
		    // provider unless a caller turns this off.
		    this.CompleteWrappedContext = true;

		}

		#endregion

		public override bool IsAsync
		{
			get { return this.WrappedContext != null && this.WrappedContext.IsAsync; }
		}

	    /// <summary>
	    /// Calls the inherited edit complete method and also edit completes the wrapped context provider.
	    /// </summary>
	    protected override void InternalEditComplete(EditCompleteType completeType)
	    {
	        // The base completion runs first, then the wrapped one, so this view is done before
	        // the wrapped provider finishes.
	        base.InternalEditComplete(completeType);

            if (this.CompleteWrappedContext)
                this.WrappedContext.EditComplete(completeType);
	    }

        /// <summary>
        /// Determines whether this instance can cancel.
        /// </summary>
        public override bool CanCancel()
		{
		    return this.WrappedContext.CanCancel();
		}

		/// <summary>
		/// Cancels this instance.
		/// </summary>
		public override void Cancel()
		{
		    this.WrappedContext.Cancel();
		}

		/// <summary>
		/// Commits the changes.
		/// </summary>
		public override void CommitChanges()
		{
		    this.WrappedContext.CommitChanges();
		}

        public override bool AutoReset
		{
		    get { return base.AutoReset; }
            set
            {
                base.AutoReset = value;
                // The base setter may run before the constructor sets WrappedContext, so the null
                // check keeps that call from failing.
                if (this.WrappedContext != null)
                {
                    this.WrappedContext.AutoReset = value;
                }
            }
		}
	}
}
