/*
 * Builds a child context for a property path of the parent context, optionally at an index, using
 * the base class's choice of synchronous or background execution.
 */
using System;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    public sealed class SubContextBuilder : AsyncContextBuilder
    {
        private string[] propertyPath;
        private int? propertyIndex;
        public bool FailOnError { get; set; }

        public SubContextBuilder(IContextProvider context, string[] propertyPath, int? propertyIndex)
            : base(context)
        {
            this.propertyPath = propertyPath;
            this.propertyIndex = propertyIndex;
            this.FailOnError = true;
        }

        protected override void CreateContext(bool inBackground)
        {
            IContextProvider subContext;

            try
            {
                // A null index selects the path-only overload; otherwise the index is passed along
                // with the path.
                if (propertyIndex == null)
                    subContext = ParentContext.CreateContextForProperty(propertyPath);
                else
                    subContext = ParentContext.CreateContextForProperty(propertyPath, propertyIndex.Value);
            }
            catch (Exception)
            {
                // With FailOnError, the default, the exception propagates: on the background path
                // the base class shows it and reports null, and on the synchronous path it reaches
                // the CreateContext caller. Otherwise the failure becomes a null context.
                if (FailOnError)
                    throw;

                subContext = null;
            }

            OnContextCreated(subContext);
        }
    }
}
