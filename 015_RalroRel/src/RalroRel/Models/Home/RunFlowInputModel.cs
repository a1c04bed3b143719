using ZalvoVia.Mvc.Host.Models;
using ChromeSetting = Welnotec.Core.ChromeSetting;

namespace RalroRel.Models.Home
{
    /// <summary>
    /// model sent to RunFlowController.GetUrl and RunFlowController.Start
    /// </summary>
    public class RunFlowInputModel  
    {
        /// <summary>
        /// Default
        /// </summary>
        public RunFlowInputModel()
        {
            // New input models open centred unless the caller sets a location.
            this.Location = DisplayLocation.Center;
        }
        /// <summary>
        /// Flow UniqueId.
        /// </summary>
        public string FlowId { get; set; }
        /// <summary>
        /// Window Location
        /// </summary>
        public DisplayLocation Location { get; set; }
        /// <summary>
        /// Window width
        /// </summary>
        public string SizeX { get; set; }
        /// <summary>
        /// Window height
        /// </summary>
        public string SizeY { get; set; }
        /// <summary>
        /// Background
        /// </summary>
        public bool Background { get; set; }
        /// <summary>
        /// Border
        /// </summary>
        public bool Border { get; set; }
        /// <summary>
        /// Chrome
        /// </summary>
        public ChromeSetting Chrome { get; set; }
        /// <summary>
        /// Auto Restart flow after execution or NOT
        /// </summary>
        public bool AutoRestart { get; set; }
        /// <summary>
        /// Background color
        /// </summary>
        public string BackgroundColor { get; set; }
        /// <summary>
        /// Border width
        /// </summary>
        public string BorderWidth { get; set; }
        /// <summary>
        /// Shadow
        /// </summary>
        public bool Shadow { get; set; }
        /// <summary>
        /// Spacing
        /// </summary>
        public bool Spacings { get; set; }
        /// <summary>
        /// Border color
        /// </summary>
        public string BorderColor { get; set; }
        /// <summary>
        /// Box shadow amount
        /// </summary>
        public string BoxShadow { get; set; }
        /// <summary>
        /// Outer Margin
        /// </summary>
        public string OuterMargin { get; set; }
        /// <summary>
        /// Inner Margin
        /// </summary>
        public string InnerMargin { get; set; }

        /// <summary>
        /// These optional tracking ids are carried along with the flow request.
        /// </summary>
        public string FlowTrackingId { get; set; }

        public string StepTrackingId { get; set; }
    }
}
