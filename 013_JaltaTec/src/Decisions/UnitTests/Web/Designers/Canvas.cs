using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using System;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Designers;

namespace Decisions.UnitTests.Web.Designers
{
    /// <summary>
    /// Classs repesenting all cnavans of Flow, subflow, business rule, business logic and data flow designers
    /// </summary>
    public class Canvas : BaseSubPage
    {
        /// <summary>
        /// Found once in the constructor; if the designer re-renders the holder, this reference can
        /// go stale.
        /// </summary>
        private readonly IWebElement canvasHolder;
        private GoDiagramHelper canvasHelper;
        private readonly IWebElement containerElement;
        private StepActionLayer stepActionLayer;

        /// <summary>
        /// Represents the constructor of the class.
        /// </summary>
        /// <param name="basePage">The base page.</param>
        /// <param name="container">The container.</param>
        public Canvas(BasePage basePage, IWebElement container) : base(basePage)
        {
            containerElement = container;
            canvasHolder = container.FindElementSafe(By.ClassName("fd-canvas-holder"));
        }

        /// <summary>
        /// Created on first use because it needs the holder's id, read from the live element at
        /// that point.
        /// </summary>
        private GoDiagramHelper CanvasHelper
        {
            get
            {
                if (canvasHelper is null)
                {
                    canvasHelper = new GoDiagramHelper(_driver, CanvasHolderId);
                }
                return canvasHelper;
            }
        }

        private string CanvasHolderId => canvasHolder.GetAttribute("id");

        /// <summary>
        /// Waits for the canvas element, since the drawing surface may be created after the holder.
        /// </summary>
        private IWebElement CanvasElement => canvasHolder.FindElementSafeWithWait(By.TagName("canvas"));

        /// <summary>
        /// stepPoint is an offset in pixels from the canvas element's top-left corner, not a
        /// diagram coordinate; for example (40, 25) clicks 40 right and 25 down of it.
        /// </summary>
        internal void SelectCanvasElementByPoint(Point stepPoint)
        {
            Actions clickPoint = new Actions(_driver);

            // Anchors at the element's corner first so the offset is relative to the canvas, not
            // to wherever the mouse was.
            clickPoint.MoveToElement(CanvasElement, 0, 0)
                    .MoveByOffset(stepPoint.X, stepPoint.Y)
                    .Click()
                    .Build()
                    .Perform();
        }

        /// <summary>
        /// Wrapper to ctrl + select the multiple steps.
        /// </summary>
        /// <param name="steps"> Steps which need to be selected.</param>
        public Canvas SelectMultipleSteps(params string[] steps)
        {
            CanvasHelper.SelectMultipleSteps(steps);
            return this;
        }

        /// <summary>
        /// Wrapper to verifies the selected steps count on the canvas
        /// </summary>
        /// <param name="expectedCount">Expected selected steps count</param>
        public void AssertSelectedStepCount(int expectedCount)
        {
            var actualCount = 0;
            // Polls up to 15 seconds because selection updates asynchronously; actualCount keeps
            // the last reading for the message.
            WaitUntil(() =>
            {
                actualCount = CanvasHelper.GetSelectedStepsCount();
                return actualCount == expectedCount;
            }, TimeSpan.FromSeconds(15));
            FrameworkUnitTestAssertion.Assert(actualCount.Equals(expectedCount), $"Fail: Selected steps count does not match, Expected: {expectedCount}, Actual: {actualCount}");
        }

        /// <summary>
        /// Checks if given step is under the group
        /// </summary>
        /// <param name="stepId">Step Id</param>
        /// <param name="expectedCondition">Expected condition</param>
        public bool IsStepUnderGroup(string stepId, bool expectedCondition = true)
        {
            bool isConditionMatched = false;
            // The wait ends as soon as the group state equals expectedCondition; a timeout returns
            // false, so pass false to expect the step outside any group.
            WaitUntil(() => isConditionMatched = CanvasHelper.IsStepUnderGroup(stepId) == expectedCondition, TimeSpan.FromSeconds(5));
            return isConditionMatched;
        }

        /// <summary>
        /// Checks if multiple steps are under the same groupp
        /// </summary>
        /// <param name="stepsIds">Steps</param>
        public bool IsStepsUnderSameGroup(params string[] stepsIds)
        {
            // Read once without waiting, so it reflects the canvas at call time only.
            return CanvasHelper.IsStepsUnderSameGroup(stepsIds);
        }

        /// <summary>
        /// Gets the action layer instance of the flow, subflow or rule designer.
        /// </summary>
        public StepActionLayer StepActionLayer
        {
            get
            {
                // Built on first use and reused; it is scoped to this canvas's container so only
                // this designer's action layer is searched.
                if (stepActionLayer is null) stepActionLayer = new StepActionLayer(containerElement, this);
                return stepActionLayer;
            }
        }

        /// <summary>
        /// Selects the step.
        /// </summary>
        /// <param name="stepId">The step identifier.</param>
        public void SelectStep(string stepId)
        {
            CanvasHelper.SelectNode(stepId);
        }

        /// <summary>
        /// Deletes the step.
        /// </summary>
        /// <param name="stepId">The step identifier.</param>
        public void DeleteStep(string stepId)
        {
            // The action layer appears only for a selected step, so selection must come first.
            SelectStep(stepId);
            StepActionLayer.SelectActionOnStep("Delete");
        }

        /// <summary>
        /// Deletes the step using the keyboard function.
        /// </summary>
        /// <param name="stepId">The step Identifier</param>
        public void DeleteStepFromKeyboard(string stepId)
        {
            SelectStep(stepId);
            KeyboardUtilities.PerformDelete(_driver);
        }

        /// <summary>
        /// Contexts the click on the step using the step ID.
        /// </summary>
        /// <param name="stepId">The step identifier.</param>
        public void ContextClickOnStep(string stepId)
        {
            CanvasHelper.ContextClickOnNode(stepId);
        }

        /// <summary>
        /// Clicks on loose link of the step.
        /// </summary>
        /// <param name="stepId">The step identifier.</param>
        public void ClickOnLooseLinkOfStep(string stepId)
        {
            // The false flag is passed through unchanged to the helper.
            CanvasHelper.ClickOnLooseLinkOfStep(stepId, false);
        }

        /// <summary>
        /// Gets the selected node identifier.
        /// </summary>
        public string GetSelectedNodeId()
        {
            return CanvasHelper.GetSelectedNodeId();
        }

        /// <summary>
        /// Asserts the total steps on canvas.
        /// </summary>
        /// <param name="expectedCount">The expected count.</param>
        /// <param name="failMsg">The fail MSG.</param>
        public void AssertTotalStepsOnCanvas(int expectedCount, string failMsg = "")
        {
            var actualCount = 0;
            WaitUntil(() =>
            {
                // Polls up to 15 seconds so steps still being added or removed settle before
                // counting.
                actualCount = CanvasHelper.GetTotalNodesOnCanvas();
                return actualCount == expectedCount;
            }, TimeSpan.FromSeconds(15));
            FrameworkUnitTestAssertion.Assert(actualCount == expectedCount, $"Fail: {failMsg}, Step count not matching, Expected : {expectedCount}, Actual : {actualCount}");
        }

        /// <summary>
        /// Asserts the next steps of the step..
        /// </summary>
        /// <param name="stepId">The step identifier.</param>
        /// <param name="nextSteps">The next steps.</param>
        public void AssertNextStepsOfStep(string stepId, params string[] nextSteps)
        {
            string[] actualNextSteps = new string[0];
            WaitUntil(() =>
            {
                actualNextSteps = CanvasHelper.GetNextStepsOfStep(stepId);
                // Both lists are sorted before comparing, so order does not matter but duplicates
                // and counts do; for example {B, A} matches {A, B} but not {A, A, B}.
                return actualNextSteps.OrderBy(x => x).SequenceEqual(nextSteps.OrderBy(x => x));
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(actualNextSteps.OrderBy(x => x).SequenceEqual(nextSteps.OrderBy(x => x)), $"Fail: Next steps not matching,  Expected : {string.Join(", ", nextSteps)}, Actual : {string.Join(", ", actualNextSteps)}");
        }

        /// <summary>
        /// Gets the step information on the canvas. (Display data and shape setttings both.)
        /// </summary>
        /// <param name="stepId">The step identifier.</param>
        public (TorveNor.Design.Flow.StepDisplayData displayData, TorveNor.Design.Flow.FlowStepShapeSettings shapeSetting) GetStepDisplayAndShapeData(string stepId)
        {
            return CanvasHelper.GetStepDisplayAndShapeData(stepId);
        }

        /// <summary>
        /// Asserts the step border.
        /// </summary>
        /// <param name="shapeSettings">The shape settings.</param>
        /// <param name="borderColor">Color of the border.</param>
        /// <param name="borderWidth">Width of the border.</param>
        /// <param name="failMsg">The fail MSG.</param>
        public void AssertStepBorder(TorveNor.Design.Flow.FlowStepShapeSettings shapeSettings, string borderColor, int borderWidth, string failMsg)
        {
            // Assumes the shape settings are StandardShapeSettings; any other type throws an
            // invalid cast here rather than failing the assertion.
            FrameworkUnitTestAssertion.Assert(((TorveNor.Design.Flow.StandardShapeSettings)shapeSettings.ShapeSettings).BorderWidth == borderWidth, $"{failMsg},Shape border Width Expected:{borderWidth}, Actual: { ((TorveNor.Design.Flow.StandardShapeSettings)shapeSettings.ShapeSettings).BorderWidth}");
            FrameworkUnitTestAssertion.Assert(((TorveNor.Design.Flow.StandardShapeSettings)shapeSettings.ShapeSettings).BorderColor.ColorName.Equals(borderColor), $"{failMsg},Shape border Color Expected:{borderColor}, Actual: { ((TorveNor.Design.Flow.StandardShapeSettings)shapeSettings.ShapeSettings).BorderColor.ColorName}");
        }

        /// <summary>
        /// Asserts the shape dimensions.
        /// </summary>
        /// <param name="shapeSettings">The shape settings.</param>
        /// <param name="size">The size ( Note : This is not screen size)</param>
        /// <param name="failMsg">The fail MSG.</param>
        public void AssertShapeDimensions(TorveNor.Design.Flow.StepDisplayData shapeSettings, Size size, string failMsg)
        {
            // Compares stored display data, not rendered pixels, so zoom level does not affect it.
            FrameworkUnitTestAssertion.Assert(shapeSettings.Width == size.Width, $"Fail:{failMsg} Shape Width: Expected: {size.Width}, Actual: {shapeSettings.Width}");
            FrameworkUnitTestAssertion.Assert(shapeSettings.Height == size.Height, $"Fail:{failMsg} Shape Height: Expected: {size.Height}, Actual: {shapeSettings.Height}");
        }

        /// <summary>
        /// Asserts the label step font.
        /// </summary>
        /// <param name="shapeSettings">The shape settings.</param>
        /// <param name="fontInfo">The font information.</param>
        /// <param name="failMsg">The fail MSG.</param>
        /// <param name="fontColor">Color of the font.</param>
        public void AssertLabelStepFont(TorveNor.Design.Flow.FlowStepShapeSettings shapeSettings, string fontInfo, string failMsg, string fontColor = null)
        {
            FrameworkUnitTestAssertion.Assert(shapeSettings.FontAttributesInfo.Equals(fontInfo), $"Fail:{failMsg} Font Attributes: Expected: {fontInfo}, Actual: {shapeSettings.FontAttributesInfo}");
            // Font color is checked only when given; null skips that check.
            if (fontColor is not null) FrameworkUnitTestAssertion.Assert(shapeSettings.FontColorInfo.Equals(fontColor), $"Fail:{failMsg} Font Color: Expected: {fontColor}, Actual: {shapeSettings.FontColorInfo}");
        }

        /// <summary>
        /// Asserts the shape image.
        /// </summary>
        /// <param name="shapeSettings">The shape settings.</param>
        /// <param name="imageInfoType">Type of the image information.</param>
        /// <param name="image">The image.</param>
        /// <param name="failMsg">The fail MSG.</param>
        public void AssertShapeIamge(TorveNor.Design.Flow.FlowStepShapeSettings shapeSettings, TorveNor.ServiceLayer.Services.Image.ImageInfoType imageInfoType, string image, string failMsg)
        {
            // Only the ImageName type also checks the image value; for None and URL the image
            // argument is ignored.
            FrameworkUnitTestAssertion.Assert(shapeSettings.Image.ImageType == imageInfoType, $"Fail:{failMsg} Image Type not matched: Expected: {imageInfoType.ToString()}, Actual: {shapeSettings.Image.ImageType.ToString()}");
            switch (imageInfoType)
            {
                case TorveNor.ServiceLayer.Services.Image.ImageInfoType.Url: break;
                case TorveNor.ServiceLayer.Services.Image.ImageInfoType.StoredImage: FrameworkUnitTestAssertion.Assert(shapeSettings.Image.ImageName.Equals(image), $"Fail:{failMsg}: Expected: { image}, Actual: {shapeSettings.Image.ImageName}"); break;
                default: break;
            }
        }

        /// <summary>
        /// Asserts the color of the shape background.
        /// </summary>
        /// <param name="shapeSettings">The shape settings.</param>
        /// <param name="rgbColor">Color of the RGB.</param>
        /// <param name="failMsg">The fail MSG.</param>
        public void AssertShapeBackgroundColor(TorveNor.Design.Flow.FlowStepShapeSettings shapeSettings, string rgbColor, string failMsg)
        {
            // Same cast as for borders: non-standard shape settings throw instead of failing the
            // assertion.
            var colorName = ((TorveNor.Design.Flow.StandardShapeSettings)shapeSettings.ShapeSettings).BackgroundColor.ColorName;
            FrameworkUnitTestAssertion.Assert(colorName.Equals(rgbColor), $"{failMsg},Step background color: Expected: {rgbColor}, Actual: {colorName}");
        }

        /// <summary>
        /// Asserts the type and name of the step.
        /// </summary>
        /// <param name="displayData">The display data.</param>
        /// <param name="stepType">Type of the step.</param>
        /// <param name="failMsg">The fail MSG.</param>
        /// <param name="stepName">Name of the step if need to assert.</param>
        public void AssertStepTypeAndName(TorveNor.Design.Flow.StepDisplayData displayData, string stepType, string failMsg, string stepName = null)
        {
            FrameworkUnitTestAssertion.Assert(displayData.StepType.Equals(stepType), $"{failMsg}, Step Type: Expected '{stepType}', Actual: {displayData.StepType}");
            // Step name is checked only when given; null skips that check.
            if (stepName is not null) FrameworkUnitTestAssertion.Assert(displayData.StepName.Equals(stepName), $"{failMsg}, Step Name: Expected '{stepName}', Actual: {displayData.StepName}");
        }

        /// <summary>
        /// Asserts the previous steps of step.
        /// </summary>
        /// <param name="stepId">The step identifier.</param>
        /// <param name="previousSteps">The previous steps.</param>
        public void AssertPreviousStepsOfStep(string stepId, params string[] previousSteps)
        {
            string[] actualPreviousSteps = new string[0];
            WaitUntil(() =>
            {
                actualPreviousSteps = CanvasHelper.GetPreviousStepsOfStep(stepId);
                // Same order-insensitive comparison as for next steps, polled for up to 5 seconds.
                return actualPreviousSteps.OrderBy(x => x).SequenceEqual(previousSteps.OrderBy(x => x));
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(actualPreviousSteps.OrderBy(x => x).SequenceEqual(previousSteps.OrderBy(x => x)), $"Fail: Previous steps not matching,  Expected : {string.Join(", ", previousSteps)}, Actual : {string.Join(", ", actualPreviousSteps)}");
        }

        /// <summary>
        /// Asserts the canvas scale.
        /// </summary>
        /// <param name="expectedScale">Expected scale (1.0, 0.8 etc.)</param>
        public void AssertCanvasScale(double expectedScale)
        {
            // Read once with no wait, so call this only after any zoom has finished.
            var scale = CanvasHelper.GetDiagramScale();
            // Rounded to one decimal place before an exact compare, so 0.8333 becomes 0.8 and
            // matches an expected 0.8.
            scale = Math.Round(scale, 1);
            FrameworkUnitTestAssertion.Assert(scale.Equals(expectedScale), $"Fail: Canvas Scale not matching, Expected: {expectedScale}, Actual: { scale}");
        }

        /// <summary>
        /// Gets a value indicating whether [is grid lines shown].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is grid lines shown]; otherwise, <c>false</c>.
        /// </value>
        public bool IsGridLinesShown => CanvasHelper.IsGridLinesShown();

        /// <summary>
        /// Gets a value indicating whether [is rotation allowed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is rotation allowed]; otherwise, <c>false</c>.
        /// </value>
        public bool IsRotationAllowed => CanvasHelper.IsRotationAllowed();

        /// <summary>
        /// Rotates the step.
        /// </summary>
        /// <param name="stepId">The step identifier.</param>
        /// <param name="by">The angle of rotation.</param>
        public void RotateStep(string stepId, int by)
        {
            CanvasHelper.RotateNode(stepId, by);
        }

        /// <summary>
        /// Asserts the node rotate angle.
        /// </summary>
        /// <param name="stepId">The step identifier.</param>
        /// <param name="expectedAngle">The expected angle of rotation.</param>
        public void AssertNodeRotateAngle(string stepId, double expectedAngle)
        {
            var angle = CanvasHelper.GetNodeRotateAngle(stepId);
            // Rounded to one decimal place, so 89.96 becomes 90.0 and matches an expected 90.
            angle = Math.Round(angle, 1);
            FrameworkUnitTestAssertion.Assert(angle.Equals(expectedAngle), $"Fail: Canvas Scale not matching, Expected: {expectedAngle}, Actual: { angle}");
        }

        /// <summary>
        /// Selects the link.
        /// </summary>
        /// <param name="linkId">The link identifier.</param>
        public void SelectLink(string linkId)
        {
            CanvasHelper.SelectLink(linkId);
        }

        /// <summary>
        /// Deletes the link using the keyboard.
        /// </summary>
        /// <param name="linkId">The link identifier.</param>
        public void DeleteLink(string linkId)
        {
            CanvasHelper.SelectLink(linkId);
            // The delete key must reach the canvas after the spinner clears, or the key press can
            // be lost.
            WaitUntilSpinnerGone();
            SendKey(Keys.Delete);
        }

        /// <summary>
        /// Moves the step using cursor keys.
        /// </summary>
        /// <param name="stepid">The step identifier.</param>
        /// <param name="key">The cursor key to use movement.</param>
        /// <param name="keyPressCount">Number of cursor key press.</param>
        public void MoveStepByKeys(string stepid, NavigationKeys key, int keyPressCount = 1)
        {
            // The arrow keys move whatever is selected, so the step is selected first.
            CanvasHelper.SelectNode(stepid);

            switch (key)
            {
                case NavigationKeys.ArrowUp:
                    // Loops until the count reaches zero; a negative count never reaches zero, and
                    // zero sends no keys.
                    while (keyPressCount != 0)
                    {
                        SendKey(Keys.ArrowUp);
                        keyPressCount -= 1;
                    }
                    break;

                case NavigationKeys.ArrowLeft:
                    while (keyPressCount != 0)
                    {
                        SendKey(Keys.ArrowLeft);
                        keyPressCount -= 1;
                    }
                    break;

                case NavigationKeys.ArrowRignt:
                    while (keyPressCount != 0)
                    {
                        SendKey(Keys.ArrowRight);
                        keyPressCount -= 1;
                    }
                    break;

                // Every key not matched above, including ArrowDown, moves the step down.
                default:
                    while (keyPressCount != 0)
                    {
                        SendKey(Keys.ArrowDown);
                        keyPressCount -= 1;
                    }
                    break;
            }
        }

        /// <summary>
        /// Gets the step location.
        /// </summary>
        /// <param name="stepId">The step identifier.</param>
        public Point GetStepLocation(string stepId)
        {
            return CanvasHelper.GetNodeLocation(stepId);
        }

        /// <summary>
        /// Asserts the step location.
        /// </summary>
        /// <param name="stepId">The step identifier.</param>
        /// <param name="expectedLoc">The expected location.</param>
        public void AssertStepLocation(string stepId, Point expectedLoc)
        {
            // Read once without waiting, so a move still settling after keystrokes can fail this
            // check.
            Point actualLoc = CanvasHelper.GetNodeLocation(stepId);
            FrameworkUnitTestAssertion.Assert(actualLoc.Equals(expectedLoc), $"Fail: Step location not matched, Expected: '{expectedLoc.ToString()}', Actaul: '{actualLoc.ToString()}'");
        }

        /// <summary>
        /// Connects the given steps. This method connect the first accurance of availible loose link of the given step in the cavas.
        /// Note: To connect to the loose link of the step to itself. (parameter firstStepId and targetStepId has same id), refer to method ClickOnLooseLinkOfStep
        /// or call here simply the same method twice.
        /// </summary>
        /// <param name="firstStepId">The first step identifier.</param>
        /// <param name="targetStepId">The target step identifier.</param>
        /// <param name="isFirstStepIsStartStep">if set to <c>true</c> [is first step is start step].</param>
        public void ConnectSteps(string firstStepId, string targetStepId, bool isFirstStepIsStartStep)
        {
            // Uses the first free loose link found on the first step; to link a step to itself,
            // use ClickOnLooseLinkOfStep instead.
            CanvasHelper.ConnectSteps(firstStepId, targetStepId, isFirstStepIsStartStep);
        }
    }
}
