using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders
{
    /// <summary>
    /// A blended context provider for editing part of a designer session: an accepted edit marks
    /// the session as changed, so it is saved.
    /// </summary>
    public class DesignerTrackChangeContextProvider : BlenderContextProvider
    {
        private readonly IDesignerTrackChange designer;

        public DesignerTrackChangeContextProvider(IDesignerTrackChange designer, IContextProvider provider = null)
        {
            this.designer = designer;
            if (provider != null)
            {
                AddProvider(provider);
            }
            AfterEditComplete += OnEditComplete;
        }

        private void OnEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (args.Result == EditCompleteType.Saved)
            {
                designer?.SetChanged();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            AfterEditComplete -= OnEditComplete;
        }
    }
}
