/*
 * Holds a parent SilverlightComponentModel, an array of child component models and a
 * FlowtrackingId string as plain settable properties.
 */
using RalroRel.Overrides;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public class BackgroundFormModel
    {
        public SilverlightComponentModel ParentModel
        {
            get;
            set;
        }

        public SilverlightComponentModel[] ComponentModels
        {
            get;
            set;
        }

        public string FlowtrackingId
        {
            get;
            set;
        }

    }

}
