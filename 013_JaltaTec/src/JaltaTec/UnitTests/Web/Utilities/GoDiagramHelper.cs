/*
 * Queries and drives a diagram on the page by running JavaScript against the page-side object
 * returned by GoDiagramHelper.getInstance for one canvas holder. Each method appends a call to the
 * stored getInstanceScript prefix and runs it through IJavaScriptExecutor. Queries add a leading
 * "return" so the script's value comes back, while actions leave it off. Scalar results go through
 * Convert, and structured ones come back as JSON text that Json.NET deserializes into arrays or
 * the design types.
 */
using System.Drawing;
using Newtonsoft.Json;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Annotations;
using TorveNor.ServiceLayer.Services.Image;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.Utilities
{
    public class GoDiagramHelper
    {
        /// <summary>
        /// Every method casts this to IJavaScriptExecutor, so a driver that does not implement it
        /// fails with InvalidCastException on the first call.
        /// </summary>
        private readonly IWebDriver driver;
        private readonly string getInstanceScript;

        public GoDiagramHelper(IWebDriver driver, string canvasHolderId)
        {
            this.driver = driver;
            // For canvasHolderId "canvas1" this is " GoDiagramHelper.getInstance('canvas1')", and
            // HasNode("n1") then runs "return
            // GoDiagramHelper.getInstance('canvas1').hasNode('n1')".
            getInstanceScript = " GoDiagramHelper.getInstance('" + canvasHolderId + "')";
        }

        public bool HasNode(string nodeId)
        {
            // Convert.ToBoolean turns a null script result into false, so a missing result reads
            // as "no node" instead of throwing.
            return Convert.ToBoolean(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".hasNode('" + nodeId + "')"));
        }

        public void ContextClickOnNode(string nodeId)
        {
            ((IJavaScriptExecutor)driver).ExecuteScript(getInstanceScript + ".contextClickOnNode('" + nodeId + "')");
        }

        public void SelectNode(string nodeId)
        {
            ((IJavaScriptExecutor)driver).ExecuteScript(getInstanceScript + ".selectNode('" + nodeId + "')");
        }

        public int GetTotalNodesOnCanvas()
        {
            // Selenium hands JS numbers back as long or double; Convert.ToInt32 narrows either
            // one, and a null result becomes 0.
            return Convert.ToInt32(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getTotalNodes()"));
        }

        public int GetTotalLinksOnCanvas()
        {
            return Convert.ToInt32(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getTotalLinks()"));
        }

        public string[] GetNextStepsOfStep(string stepId)
        {
            var objectStepArray = ((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getNextStepsOfStep('" + stepId + "')");
            // The page method must return JSON text such as '["s2","s3"]'; the string cast throws
            // if it returns a real array instead.
            return JsonConvert.DeserializeObject<string[]>((string)objectStepArray);
        }

        public string[] GetPreviousStepsOfStep(string stepId)
        {
            var objectStepArray = ((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getPreviousStepsOfStep('" + stepId + "')");
            return JsonConvert.DeserializeObject<string[]>((string)objectStepArray);
        }

        public string GetDiagramMargins()
        {
            return Convert.ToString(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getDiagramMargins()"));
        }

        public void ClickOnLooseLinkOfStep(string stepId, bool isStartStep = false)
        {
            ((IJavaScriptExecutor) driver).ExecuteScript(getInstanceScript + ".clickOnLooseLinkOfStep('" + stepId + "', " + isStartStep.ToString().ToLower() + ")");
        }

        public string GetSelectedNodeId()
        {
            return Convert.ToString(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getSelectedNodeId()"));
        }

        public (StepDisplayData stepDisplay, FlowStepShapeSettings shapeSetting) GetStepDisplayAndShapeData(string stepId)
        {
            // The script returns a two-element JS array, which Selenium gives back as a list:
            // element 0 holds the display data as JSON and element 1 holds the shape settings as
            // JSON.
            var objects = (System.Collections.Generic.IList<object>)((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getStepDisplayAndShapeData('" + stepId + "')");
            var data = JsonConvert.DeserializeObject<StepDisplayData>((string)objects[0]);
            var shapeSetting = JsonConvert.DeserializeObject<FlowStepShapeSettings>((string)objects[1]);
            return (data, shapeSetting);
        }

        public string GetDependencyName(string dependencyId)
        {
            return Convert.ToString(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getDependencyName('" + dependencyId + "')"));
        }

        public string GetDependencyIconSrc(string dependencyId)
        {
            return Convert.ToString(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getDependencyIconSrc('" + dependencyId + "')"));
        }

        public SegmentDataWithColor[] GetSegmentDataForChart(string chartId)
        {
            // The script returns an array of JSON strings, one per segment.
            var segmentDataObject =
                (System.Collections.Generic.IList<object>)((IJavaScriptExecutor)driver).ExecuteScript(
                    "return " + getInstanceScript + ".getSegmentsForChart('" + chartId + "')");

            System.Collections.Generic.List<SegmentDataWithColor> segments = new System.Collections.Generic.List<SegmentDataWithColor>();
            foreach (var i in segmentDataObject)
            {

                // Items are deserialized one at a time in page order, so an empty page array gives
                // an empty result array.
                segments.Add(JsonConvert.DeserializeObject<SegmentDataWithColor>((string)i));
            }

            return segments.ToArray();
        }

        public string GetLabelAnnotationText(string labelId)
        {
            return Convert.ToString(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getLabelAnnotationText('" + labelId + "')"));
        }

        public ImageInfo GetOverriddenImageOfNode(string nodeId)
        {
            var data = Convert.ToString(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getOverriddenImageOfNode('" + nodeId + "')"));
            return JsonConvert.DeserializeObject<ImageInfo>(data);
        }

        public bool IsHighlighted(string nodeId)
        {
            return Convert.ToBoolean(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".isHighlighted('" + nodeId + "')"));
        }

        public string GetoverrideBackColor(string nodeId)
        {
            return Convert.ToString(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getoverrideBackColor('" + nodeId + "')"));
        }

        public string[] GetEntitiesWhichDependsOnTarget(string entityId)
        {
            var data = ((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getEntitiesWhichDependsOnTarget('" + entityId + "')");
            return JsonConvert.DeserializeObject<string[]>((string)data);
        }

        public string[] GetEntitiesWhichTargetDependsOn(string entityId)
        {
            var data = ((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getEntitiesWhichTargetDependsOn('" + entityId + "')");
            return JsonConvert.DeserializeObject<string[]>((string)data);
        }

        public void SelectDependencyById(string entityId)
        {
            ((IJavaScriptExecutor)driver).ExecuteScript(getInstanceScript + ".selectDependencyById('" + entityId + "')");
        }

        public void ContextClickOnDependency(string entityId)
        {
            ((IJavaScriptExecutor)driver).ExecuteScript(getInstanceScript + ".contextClickOnDependency('" + entityId + "')");
        }

        public double GetDiagramScale()
        {
            return Convert.ToDouble(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getDiagramScale()"));
        }

        public bool IsGridLinesShown()
        {
            return Convert.ToBoolean(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".isGridLinesShown()"));
        }

        public bool IsRotationAllowed()
        {
            return Convert.ToBoolean(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".isRotationAllowed()"));
        }

        public void RotateNode(string nodeId, int by)
        {
            // by goes into the script as a bare number literal; RotateNode("n1", 90) runs "return
            // ...rotateNode('n1', 90)".
            Convert.ToBoolean(((IJavaScriptExecutor)driver).ExecuteScript($"return {getInstanceScript}.rotateNode('{nodeId}', {by})"));
        }

        public double GetNodeRotateAngle(string nodeId)
        {
            return Convert.ToDouble(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getNodeRotateAngle('" + nodeId + "')"));
        }

        public void SelectMultipleSteps(string[] stepsIds)
        {
            // JSON array text is also a valid JavaScript array literal, so ["a","b"] becomes the
            // argument of selectMultipleNodes(["a","b"]) as code, not as a quoted string.
            var data = JsonConvert.SerializeObject(stepsIds);
            ((IJavaScriptExecutor)driver).ExecuteScript(getInstanceScript + ".selectMultipleNodes(" + data + ")");
        }

        public int GetSelectedStepsCount()
        {
            return Convert.ToInt32(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getSelectedNodeCount()"));
        }

        public Point GetNodeLocation(string nodeId)
        {
            var location = Convert.ToString(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".getNodeLocationAsString('" + nodeId + "')"));
            // The page returns JSON text such as "[120,45]", which becomes Point(120, 45); an
            // array with fewer than two elements throws on indexing.
            var xyArray = JsonConvert.DeserializeObject<int[]>(location);
            return new Point(xyArray[0], xyArray[1]);
        }

        public void SelectLink(string linkId)
        {
            ((IJavaScriptExecutor)driver).ExecuteScript(getInstanceScript + ".selectLink('" + linkId + "')");
        }

        public bool IsStepUnderGroup(string stepId)
        {
            return Convert.ToBoolean(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".isNodeUnderGroup('" + stepId + "')"));
        }

        public bool IsStepsUnderSameGroup(string[] stepsIds)
        {
            // Passed as a JS array literal, the same way as in SelectMultipleSteps.
            var data = JsonConvert.SerializeObject(stepsIds);
            return Convert.ToBoolean(((IJavaScriptExecutor)driver).ExecuteScript("return " + getInstanceScript + ".isNodesUnderSameGroup(" + data + ")"));
        }
        
        /// <summary>
        /// The flag is lowercased into a JS true or false literal, as in ClickOnLooseLinkOfStep.
        /// </summary>
        public void ConnectSteps(string firstStepId, string targetStepId, bool isFirstStepIsStartStep)
        {
            ((IJavaScriptExecutor)driver).ExecuteScript(getInstanceScript + ".connectSteps('" + firstStepId + "', '" + targetStepId + "', " + isFirstStepIsStartStep.ToString().ToLower() + ")");
        }
    }
}
