/*
 * Wraps another context provider behind a FilteredRootCategoryGenerator built from the filter, the
 * wrapped provider and the property-nodes flag. The base class handles queries and edits through
 * that root. Cancel, CanCancel, CommitChanges and IsAsync are forwarded to the wrapped provider
 * instead of using the base command stack. Completing this context also completes the wrapped one
 * unless CompleteWrappedContext is cleared.
 */
using TorveNor.Design.Properties.Internal;
using System;

namespace TorveNor.Design.Properties
{
    public sealed class FilteredContextProvider : GeneratorBasedContextProvider
    {

        public IContextProvider WrappedContext { get; private set; }

        public FilteredContextProvider(Func<IContextProvider, string[], bool> filter, IContextProvider provider, bool filterOnlyPropertyNodes = false)
        {
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));

            WrappedContext = provider;
            // RootGenerator may be set only once. Setting it here also hooks the root's events and
            // creates a fresh command stack.
            RootGenerator = new Internal.FilteredRootCategoryGenerator(filter, provider, filterOnlyPropertyNodes);
            CompleteWrappedContext = true;
        }

        public override bool IsAsync => WrappedContext != null && WrappedContext.IsAsync;

        public bool CompleteWrappedContext { get; set; }
        protected override void InternalEditComplete(EditCompleteType completeType)
        {
            // The base completes the root's sub-contexts first, and only then is the wrapped
            // context completed.
            base.InternalEditComplete(completeType);
            if (CompleteWrappedContext)
                WrappedContext.EditComplete(completeType);
        }

        public override bool CanCancel()
        {
            return WrappedContext.CanCancel();
        }

        public override void Cancel()
        {
            WrappedContext.Cancel();
        }

        public override void CommitChanges()
        {
            WrappedContext.CommitChanges();
        }


    }

}
