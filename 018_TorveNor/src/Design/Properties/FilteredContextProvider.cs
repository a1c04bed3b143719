/*
 * Wraps another context provider, showing its tree through a filtering root generator. The
 * constructor requires a provider and builds FilteredRootCategoryGenerator from the filter, the
 * provider and the property-node flag. Edit completion runs the base handling first, then forwards
 * to the wrapped provider unless CompleteWrappedContext is false.
 */
using TorveNor.Design.Properties.Internal;
using System;

namespace TorveNor.Design.Properties
{
    public sealed class FilteredContextProvider : GeneratorBasedContextProvider
    {
        // Properties
        public IContextProvider WrappedContext { get; private set; }
        /// <summary>
        /// Set to true by the constructor; setting it to false ends editing here without completing
        /// the wrapped provider.
        /// </summary>
        public bool CompleteWrappedContext { get; set; }

        public override bool IsAsync
        {
            get { return this.WrappedContext != null && this.WrappedContext.IsAsync; }
        }

        // Constructors
        public FilteredContextProvider(Func<IContextProvider, string[],bool> filter, IContextProvider provider, bool filterOnlyPropertyNodes = false)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");
            this.WrappedContext = provider;
            this.RootGenerator = new FilteredRootCategoryGenerator(filter, provider, filterOnlyPropertyNodes);
            this.CompleteWrappedContext = true;
        }

        // Overrides
        protected override void InternalEditComplete(EditCompleteType completeType)
        {
            base.InternalEditComplete(completeType);

            if (this.CompleteWrappedContext)
                this.WrappedContext.EditComplete(completeType);
        }
        /// <summary>
        /// CanCancel, Cancel and CommitChanges only call the wrapped provider, never the base
        /// implementations.
        /// </summary>
        public override bool CanCancel()
        {
            return this.WrappedContext.CanCancel();
        }
        public override void Cancel()
        {
            this.WrappedContext.Cancel();
        }
        public override void CommitChanges()
        {
            this.WrappedContext.CommitChanges();
        }
    }
}
