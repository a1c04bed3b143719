/*
 * Pairs a SilverlightComponentModel with a SilverlightPageViewModel as two plain settable
 * properties.
 */
using RalroRel.Models;
using RalroRel.Overrides;
using Welnotec.Components;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public class FormDesignerSurfaceModel
    {
        public SilverlightComponentModel ComponentModel
        {
            get;
            set;
        }

        public SilverlightPageViewModel PageViewModel
        {
            get;
            set;
        }
    }

}
