/*
 * Context provider for editing a declared interface's name and description. It wraps a
 * DesignPatternEditInfo built from the interface in a reflection provider. When an edit is saved,
 * the edited values are written back to the interface and stored.
 */
using System.Linq;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders
{
    internal class InfoContextProvider : DesignerTrackChangeContextProvider
    {
        private readonly DeclaredInterface designPattern;
        private readonly DataDesignSession session;

        internal InfoContextProvider(DataDesignSession session, DeclaredInterface designPattern)
            : base(session)
        {
            this.session = session;
            this.designPattern = designPattern;

            DesignPatternEditInfo infoObject = new DesignPatternEditInfo(designPattern);
            AddProvider(new ReflectionContextProvider(infoObject));

            // The handler is attached here and detached in Dispose, so it runs only while this
            // provider is alive.
            AfterEditComplete += OnAfterEditComplete;
        }

        private void OnAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // Results other than Saved are ignored, so the interface is changed only on a save.
            if (args.Result != EditCompleteType.Saved)
                return;

            InfoContextProvider infoSender = sender as InfoContextProvider;
            if (infoSender == null)
                return;

            // Only the first child is checked because the constructor adds exactly one reflection
            // provider.
            ReflectionContextProvider childProvider = infoSender.GetProviders().FirstOrDefault() as ReflectionContextProvider;
            if (childProvider == null)
                return;

            DesignPatternEditInfo info = childProvider.Target as DesignPatternEditInfo;
            if (info == null)
                return;

            designPattern.EntityName = info.EntityName;
            designPattern.EntityDescription = info.EntityDescription;

            // Store is called after both fields are copied, so a single store persists name and
            // description together.
            designPattern.Store();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The handler is removed after base disposal so the provider no longer keeps the
            // interface alive through it.
            this.AfterEditComplete -= OnAfterEditComplete;
        }
    }
    
}
