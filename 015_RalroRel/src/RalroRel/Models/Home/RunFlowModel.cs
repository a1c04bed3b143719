/*
 * Builds the view model for running a flow from the request's input model, passing its size
 * strings to the base registration model and copying its display settings across. Colour, border,
 * shadow and spacing values are copied only when their matching switch is on. Numeric strings that
 * are empty or do not parse become 0.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using ChromeSetting = Welnotec.Core.ChromeSetting;

// ReSharper disable CheckNamespace

namespace RalroRel.Models.Home
{
    public class RunFlowModel : OpenElementRegistrationModel
    {
        #region constructors

        public RunFlowModel(string sizeX, string sizeY) : base(sizeX, sizeY)
        {
        }

        /// <summary>
        /// A null input model passes null sizes to the base constructor and leaves every property
        /// here unset.
        /// </summary>
        public RunFlowModel(RunFlowInputModel inputModel) : this(inputModel?.SizeX, inputModel?.SizeY)
        {
            if (inputModel != null)
            {
                FlowId = inputModel.FlowId;
                DisplayLocation = inputModel.Location;
                HasBackground = inputModel.Background;
                HasBorder = inputModel.Border;
                HasShadow = inputModel.Shadow;
                HasSpacings = inputModel.Spacings;

                if (inputModel.Background)
                {
                    BackgroundColor = inputModel.BackgroundColor;
                }
                if (inputModel.Border)
                {
                    // "12" gives 12, while "3px" fails to parse and gives 0, the same as an empty
                    // string.
                    BorderWidth = string.IsNullOrEmpty(inputModel.BorderWidth) ? 0 : int.TryParse(inputModel.BorderWidth, out var borderWidth) ? borderWidth : 0;
                    BorderColor = inputModel.BorderColor;
                }
                if (inputModel.Shadow)
                {
                    BoxShadow = inputModel.BoxShadow;
                }
                if (inputModel.Spacings)
                {
                    OuterMargin = string.IsNullOrEmpty(inputModel.OuterMargin) ? 0 : int.TryParse(inputModel.OuterMargin, out var outerMargin) ? outerMargin : 0;
                    InnererMargin = string.IsNullOrEmpty(inputModel.InnerMargin) ? 0 : int.TryParse(inputModel.InnerMargin, out var innerMargin) ? innerMargin : 0;
                }
                // Only the NotSet value turns chrome on here; any other setting leaves HasChrome
                // as the base class has it.
                if (inputModel.Chrome == ChromeSetting.NotSet)
                {
                    HasChrome = true;
                }
                if (inputModel.Location == ZalvoVia.Mvc.Host.Models.DisplayLocation.Maximized)
                {
                    // Maximized is only ever set to true here, never cleared, so it tracks whether
                    // the Maximized location was requested.
                    Maximized = true;
                }

                AutoRestartOnComplete = inputModel.AutoRestart;
            }
        }

        #endregion

        #region properties
        
        public bool AutoRestartOnComplete { get; set; }
        public string FlowId { get; set; }
        public string FlowTrackingId { get; set; }
        public string StepTrackingId { get; set; }
        public string SerializedInstruction { get; set; }
        #endregion
    }
}
