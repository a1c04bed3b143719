using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Design.Properties.Attributes;
using System.ServiceModel;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// A class which allows certain Report Actions to be defined on report views.
    /// </summary>
    public class ReportEditEntity : IPlatformEntity
    {
        private string sessionId;

        /// <summary>
        /// The session id is kept so each report view gets its own entity instance.
        /// </summary>
        public ReportEditEntity(string sessionId)
        {
            this.sessionId = sessionId;
        }

        /// <summary>
        /// The short name and the description are both the fixed text "Report".
        /// </summary>
        public string GetEntityShortName()
        {
            return "Report";
        }

        public string GetEntityDescription()
        {
            return "Report";
        }

        /// <summary>
        /// Method to get the actions to be applied on the corresponding report view.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {

            return new BaseActionType[]
            {
                new SimpleAction("TESt","TEst", () =>
                    {

                    }
                )
            };

        }
    }
}
