/*
 * View models for opening an element from the home area. A base class carries display options and
 * a size, and subclasses add the identifiers for a flow, a page or an assignment. The base
 * constructor turns raw size strings into nullable doubles and a maximized flag, and the
 * subclasses only pass those strings through. The parameterless constructors leave both sizes null
 * and Maximized false.
 */
using ZalvoVia.Mvc.Host.Models;

namespace ZalvoVia.MVC.Host.Models.Home {
    public class OpenElementRegistrationModel {
        public DisplayLocation DisplayLocation { get; set; }
        public bool HasBackground { get; set; }
        public bool HasBorder { get; set; }
        public bool HasChrome { get; set; }
        public string UserName { get; set; }
        public string SloganText { get; set; }
        public string ThemeFilePath { get; set; }
        public double? Height { get; set; }
        public double? Width { get; set; }
        public bool Maximized { get; set; }
        private bool useMaximum = false;

        public string ErrorMessage { get; set; }
        /// <summary>
        /// Scratch target shared by every TryParse call. Each call overwrites it, so it is read
        /// only straight after the parse that set it.
        /// </summary>
        double d;
        public OpenElementRegistrationModel() { }
        public OpenElementRegistrationModel( string sizeX, string sizeY ) {
            // True only when both strings are non-blank and neither parses. Because &&
            // short-circuits, a parseable sizeY stops the check. For example, ("wide", "tall")
            // maximizes, while ("wide", "300") does not.
            if( !string.IsNullOrWhiteSpace( sizeY ) && !double.TryParse( sizeY, out d)  && (!string.IsNullOrWhiteSpace( sizeX ) && !double.TryParse( sizeX, out d )) ) {
                useMaximum = true;
            }
            // A blank string gives null, a number gives its value, and any other text gives 0. For
            // example, "300" gives 300, "" gives null and "auto" gives 0.
            Height = Height = string.IsNullOrWhiteSpace( sizeY ) ? null : double.TryParse( sizeY, out d ) ? (double?)d : 0;
            Width = string.IsNullOrWhiteSpace( sizeX ) ? null : double.TryParse( sizeX, out d ) ? (double?)d : 0;
            Maximized = useMaximum;
        }
    }

    public class RunFlowModel : OpenElementRegistrationModel {
        public RunFlowModel( string sizeX, string sizeY ) : base( sizeX, sizeY ) { }

        public bool AutoRestartOnComplete { get; set; }
        public string FlowId { get; set; }
        public string FlowTrackingId { get; set; }
        public string StepTrackingId { get; set; }
        public string SerializedInstruction { get; set; }
    }

    public class ShowPageModel : OpenElementRegistrationModel {
        public ShowPageModel( string sizeX, string sizeY ) : base( sizeX, sizeY ) { }
        public string PageId { get; set; }
        public ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.SilverlightPageViewModel PageViewModel { get; set; }
    }

    public class RunAssignmentModel : OpenElementRegistrationModel {
        /// <summary>
        /// Leaves AssignmentActions null, unlike the sized constructor, which starts it as an empty
        /// list.
        /// </summary>
        public RunAssignmentModel() {}
        public RunAssignmentModel( string sizeX, string sizeY ) : base( sizeX, sizeY ) {
            // Set to default in constructor to avoid deserialization errors
            this.AssignmentActions = new System.Collections.Generic.List<TorveNor.ServiceLayer.Actions.ActionHeader>();
        }

        public string AssignmentId { get; set; }
        public string ActionUniqueName { get; set; }
        public bool ShowLoginAsLink { get; set; }
        public bool IsAssignedToGuest { get; set; }

        public System.Collections.Generic.List<TorveNor.ServiceLayer.Actions.ActionHeader> AssignmentActions { get; set; }
    }
}
