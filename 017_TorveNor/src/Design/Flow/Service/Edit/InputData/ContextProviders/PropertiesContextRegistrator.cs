/*
 * Registrator and provider for editing a declared interface's image and folder-default setting.
 * The registrator parses "DATA_DESIGNER_PROPERTIES|sessionId", looks up the session, and registers
 * a PropertiesContextProvider when the designer is a declared interface. The provider exposes a
 * DesignPatternEditProperties through a reflection provider. After a saved edit it writes the
 * image back, stores the interface, and then sets or clears the interface as default for its
 * folder.
 */
using System;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;   

namespace TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders
{
    public class PropertiesContextRegistrator : IDataProviderRegistrator
    {
        #region PREFIX

        /// <summary>
        /// This prefix must differ from the other registrators' prefixes, since ContainsKey matches
        /// by prefix only.
        /// </summary>
        static private string PREFIX
        {
            get { return "DATA_DESIGNER_PROPERTIES"; }
        }

        static internal string GetContextId(string sessionId)
        {
            return PREFIX + "|" + sessionId;
        }

        #endregion
        #region IDataProviderRegistrator Members

        public bool ContainsKey(string contextId)
        {
            return contextId.StartsWith(PREFIX + "|");
        }

        public IContextProvider RegisterContextProvider(string contextId)
        {
            // Ids must have exactly two parts; for example "DATA_DESIGNER_PROPERTIES|s1" gives
            // session id "s1".
            string[] contextParts = contextId.Split('|');
            if (contextParts.Length != 2)
                throw new LoggedException("Wrong ID format for PropertiesContextRegistrator");

            string sessionId = contextParts[1];

            DataDesignSession session = DataDesignerService.GetSession(sessionId);
            // Only a DeclaredInterface designer can be edited here; any other type throws below.
            DeclaredInterface designPattern = session.Designer as DeclaredInterface;
            if (designPattern != null)
            {
                return DataContextProviderCreator.RegisterContextProvider(contextId, new PropertiesContextProvider(session, designPattern), sessionId);
            }
            else
            {
                throw new LoggedException("Wrong Designer Type for editing Designer Info");
            }
        }

        #endregion
    }
    
    
    /// <summary>
    /// Tracks edits of a DesignPatternEditProperties built from the interface and applies them when
    /// a save completes.
    /// </summary>
    internal class PropertiesContextProvider : DesignerTrackChangeContextProvider
    {
        private readonly DeclaredInterface designPattern;
        private readonly string sessionId;

        internal PropertiesContextProvider(DataDesignSession session, DeclaredInterface declaredInterface)
            : base(session)
        {
            this.sessionId = session.SessionId;
            this.designPattern = declaredInterface;

            // The edit object gets a snapshot of the interface's current flag and explicit image,
            // so edits do not reach the interface until a save.
            DesignPatternEditProperties infoObject = new DesignPatternEditProperties(designPattern);
            ReflectionContextProvider reflectionContextProvider = new ReflectionContextProvider(infoObject);
            AddProvider(reflectionContextProvider);

            AfterEditComplete += OnAfterEditComplete;
        }

        private void OnAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // Cancelled or other non-saved results leave the interface unchanged.
            if (args.Result != EditCompleteType.Saved)
                return;

            PropertiesContextProvider infoSender = sender as PropertiesContextProvider;
            if (infoSender == null)
                return;

            // The constructor adds one reflection provider, so the first child is the one holding
            // the edit object.
            ReflectionContextProvider childProvider = infoSender.GetProviders().FirstOrDefault() as ReflectionContextProvider;
            if (childProvider == null)
                return;

            DesignPatternEditProperties properties = childProvider.Target as DesignPatternEditProperties;
            if (properties == null)
                return;

            // HasImage decides the stored value: an explicit image is stored, and otherwise null,
            // so the default fallback image shown in the editor is never saved as a real image.
            designPattern.Image = properties.HasImage() == true ? properties.Image : null;
            designPattern.Store();

            // This runs after Store on each save, so the folder default is applied again even when
            // the flag did not change.
            if(properties.IsDefaultForParentFolder == true)
            {
                DesignPatternUtils.SetPatternDefaultForFolder(designPattern, designPattern.EntityFolderID);
            } else
            {
                DesignPatternUtils.UnSetPatternDefaultForFolder(designPattern, designPattern.EntityFolderID);
            }
            
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Detaching the handler stops the saved edit from reaching the interface after
            // disposal.
            this.AfterEditComplete -= OnAfterEditComplete;
        }
    }

   
    
}
