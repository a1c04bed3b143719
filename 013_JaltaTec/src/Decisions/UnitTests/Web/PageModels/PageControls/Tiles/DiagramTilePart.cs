using System.Drawing;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Annotations;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.Utilities;

using OpenQA.Selenium;
namespace Decisions.UnitTests.Web.PageModels.PageControls.Tiles
{
  /// <summary>
  /// Page model for the diagram canvas inside a tile; every check reads diagram state through
  /// GoDiagram, keyed by the canvas holder's id.
  /// </summary>
  public class DiagramTileControl:BasePage
  {
    private IWebElement canvasHolder = null;
    private GoDiagramHelper goDiagram = null;    
    public DiagramTileControl(BasePage page, IWebElement canvasHolder) : base(page)
    {
      this.canvasHolder = canvasHolder;
    }
    /// <summary>
    /// Holds the step and shape data captured by InitializeShapeToTest; it is a snapshot and is not
    /// refreshed when the diagram changes.
    /// </summary>
    public CurrentShape ShapeToTest
    {
      get;
      set;    
    }

    public void InitializeShapeToTest(string shapeId)
    {
      ShapeToTest = new CurrentShape(shapeId, this.GoDiagram);
    }

    private string CanvasHolderId => canvasHolder.GetAttribute("id");
    
    private void WaitUntilCanvasLoaded()
    {
      WaitUntil(() => canvasHolder.FindElementSafe(By.TagName("canvas")) != null);
    }

    /// <summary>
    /// Every access first waits for a canvas inside the holder, so no helper is built or queried
    /// before the diagram has rendered. The helper is created once and then reused.
    /// </summary>
    private GoDiagramHelper GoDiagram
    {
      get
      {
        WaitUntilCanvasLoaded();
        if (goDiagram == null)
        {
          goDiagram = new GoDiagramHelper(_driver,CanvasHolderId);
        }
        return goDiagram;        
      }
    }
    /// <summary>
    /// Retries for up to 15 seconds because nodes can still be loading; the final assert reports
    /// the last count read, which is the one that timed out.
    /// </summary>
    public void AssertTotalNodesOnTile(int expectedCount,string failMsg = "")
    {
      int actualCount = 0;
      WaitUntil(() =>
      {
        actualCount = GoDiagram.GetTotalNodesOnCanvas();
        return actualCount == expectedCount;
      }, System.TimeSpan.FromSeconds(15));
      
      FrameworkUnitTestAssertion.Assert(actualCount == expectedCount,$"Fail: {failMsg}, Step count not matching, Expected : {expectedCount}, Actual : {actualCount}");
    }

    /// <summary>
    /// Waits up to 10 seconds for the chart node before reading segments. Counts must match first,
    /// so each expected name should find a displayed label.
    /// </summary>
    public void AssertChartSegmentsData(string chartId, DataPair[] chartSegments)
    {
      WaitUntil(() => GoDiagram.HasNode(chartId), System.TimeSpan.FromSeconds(10));
      SegmentDataWithColor[] displayedSegments= GoDiagram.GetSegmentDataForChart(chartId);
      FrameworkUnitTestAssertion.Assert(displayedSegments.Count() == chartSegments.Count(), "Fail: segment count does not match for chart");
      foreach (DataPair segment in chartSegments)
      {
        // Matching is by label only, so expected values are cast to int before comparing; for
        // example 12.7 is checked as 12.
        SegmentDataWithColor displayedSegment = displayedSegments.FirstOrDefault(x => x.Label == segment.Name);
        FrameworkUnitTestAssertion.Assert(displayedSegment.Value == (int)segment.OutputValue, $"Fail: Value of segment '{segment.Name}' does not matched, Expected '{segment.OutputValue}', Actual: {displayedSegment.Value}");
      }
    }

    public void AssertLabelAnnotationText(string labelId, string text)
    {
      string labelText = GoDiagram.GetLabelAnnotationText(labelId);
      FrameworkUnitTestAssertion.Assert(labelText.Equals(text), "Fail: Label text does not match, Expected: " + text + ", Actual: " + labelText);
    }

    public string GetLabelAnnotationText(string labelId)
    {
      return GoDiagram.GetLabelAnnotationText(labelId);
    }

    public void AssertShapeImage(string nodeId,ImageInfoType imageInfoType,string image,string failMsg)
    {
      // The image type is asserted before the switch, so each case assumes the types already
      // match.
      ImageInfo displayedImage = GoDiagram.GetOverriddenImageOfNode(nodeId);     
      FrameworkUnitTestAssertion.Assert(displayedImage.ImageType == imageInfoType ,$"Fail:{failMsg} Image Type not matched: Expected: {imageInfoType.ToString()}, Actual: {displayedImage.ImageType.ToString()}");
     
      switch (imageInfoType)
      {
        case ImageInfoType.None:
          FrameworkUnitTestAssertion.Assert(displayedImage.ImageType == imageInfoType, $"Fail:{failMsg}: Image type not matched");
          FrameworkUnitTestAssertion.Assert(displayedImage.ImageName.Equals(image), $"Fail:{failMsg}: Expected: {image}, Actual: {displayedImage.ImageName}");
          break;
        // Only the type is checked for inline image data; no name or content comparison is made.
        case ImageInfoType.ImageData:
          break;
        case ImageInfoType.StoredImage:
             FrameworkUnitTestAssertion.Assert(displayedImage.ImageName.Equals(image), $"Fail:{failMsg}: Expected: {image}, Actual: {displayedImage.ImageName}");
          break;
      }    
    }

    /// <summary>
    /// Unlike AssertTotalNodesOnTile this reads once with no retry, so it needs the diagram fully
    /// drawn already.
    /// </summary>
    public void AssertNodesCount(int count)
    {
      int actualCount = GoDiagram.GetTotalNodesOnCanvas();
      FrameworkUnitTestAssertion.Assert(actualCount == count, $"Fail: Nodes count not matched on diagram tile, Expected: {count}, Actual: {actualCount}");      
    }

    public void AssertLinksCount(int count)
    {
      var actualCount = GoDiagram.GetTotalLinksOnCanvas();
      FrameworkUnitTestAssertion.Assert(actualCount == count,$"Fail: Links count not matched on diagram tile, Expected: {count}, Actual: {actualCount}");
    }

    public void AssertTileMargins(string margins)
    {
      string margin = GoDiagram.GetDiagramMargins();
      FrameworkUnitTestAssertion.Assert(margin.Equals(margins), $"Fail: Diagram tile margins not matched, Expected: {margins}, Actual: {margin}");
    }

    public void AssertOverrideBackColor(string nodeId, string color, string nodeName = "")
    {
      string nodeColor = GoDiagram.GetoverrideBackColor(nodeId);
      FrameworkUnitTestAssertion.Assert(nodeColor.Equals(color), $"Fail: Node {nodeName} overridden background color did not matched , Expected: {color}, Actual: {nodeColor}");
    }

    public bool IsNodeHighlighted(string nodeId)
    {
      return GoDiagram.IsHighlighted(nodeId);
    }
    public void ContextClickOnNode(string stepId)
    {
      GoDiagram.ContextClickOnNode(stepId);
    }
    /// <summary>
    /// The colour is read from the holder's CSS, so it must be written in the form the browser
    /// returns.
    /// </summary>
    public void AssertTileBackgroundColor(string rgbColor)
    {       
      AssertCssValue(canvasHolder, "background-color", rgbColor, "Fail: Diagram tile background color not matched");
    }
  }

  /// <summary>
  /// Reads step display data and shape settings once, at construction, for one shape id.
  /// </summary>
  public class CurrentShape
  {
    public StepDisplayData DisplayData
    {
      get;
      set;
    }

    public FlowStepShapeSettings ShapeSettings
    {
      get;
      set;
    }

    public CurrentShape(string shapeId,GoDiagramHelper goDiagram)
    {
      var data = goDiagram.GetStepDisplayAndShapeData(shapeId);
      DisplayData = data.Item1;
      ShapeSettings = data.Item2;
    }
    /// <summary>
    /// Casts to StandardShapeSettings, so it only applies to shapes that use standard shape
    /// settings; any other type throws instead of failing the assert.
    /// </summary>
    public void AssertStepBorder(string borderColor,int borderWidth)
    {
      FrameworkUnitTestAssertion.Assert(((StandardShapeSettings)ShapeSettings.ShapeSettings).BorderWidth == borderWidth, $"Fail: Shape border Width Expected:{borderWidth}, Actual: {((StandardShapeSettings)ShapeSettings.ShapeSettings).BorderWidth}");
      FrameworkUnitTestAssertion.Assert(((StandardShapeSettings)ShapeSettings.ShapeSettings).BorderColor.ColorName.Equals(borderColor), "Fail: Shape border Color Expected:" + borderColor + ", Actual: " + ((StandardShapeSettings)ShapeSettings.ShapeSettings).BorderColor.ColorName);
    }

    /// <summary>
    /// The comparison uses DisplayData sizes, while the failure message prints ShapeSettings sizes.
    /// </summary>
    public void AssertShapeDimensions(Size size)
    {
      FrameworkUnitTestAssertion.Assert(DisplayData.Width == size.Width, $"Fail: Shape Width: Expected: {size.Width}, Actual: {ShapeSettings.Width}");      
      FrameworkUnitTestAssertion.Assert(DisplayData.Height == size.Height, $"Fail: Shape Height: Expected: {size.Height}, Actual: {ShapeSettings.Height}");
    }

    /// <summary>
    /// A null font colour skips the colour check; an empty string is still compared.
    /// </summary>
    public void AssertShapeFont(string fontInfo, string fontColor = null)
    {
      FrameworkUnitTestAssertion.Assert(ShapeSettings.FontAttributesInfo.Equals(fontInfo), $"Fail: Font Attributes: Expected: {fontInfo}, Actual: " + ShapeSettings.FontAttributesInfo);
      if (fontColor != null)
        FrameworkUnitTestAssertion.Assert(ShapeSettings.FontColorInfo.Equals(fontColor), $"Fail: Font Color: Expected: {fontColor}, Actual: " + ShapeSettings.FontColorInfo);
    }

    public void AssertShapeIamge(ImageInfoType imageInfoType,string image)
    {      
      FrameworkUnitTestAssertion.Assert(ShapeSettings.Image.ImageType == imageInfoType, "Fail:Image Type not matched: Expected: " + imageInfoType.ToString() + ", Actual: " + ShapeSettings.Image.ImageType.ToString());     
      switch (imageInfoType)
      {
        case ImageInfoType.None:
          break;
        case ImageInfoType.ImageData:
          break;
        case ImageInfoType.StoredImage:
          FrameworkUnitTestAssertion.Assert(ShapeSettings.Image.ImageName.Equals(image), $"Fail: StoredImage name is not matched, Expected: {image}, Actual: {ShapeSettings.Image.ImageName}");
          break;
      }
    }

    public void AssertShapeBackgroundColor(string rgbColor)
    {
      var actualColor = ((StandardShapeSettings)ShapeSettings.ShapeSettings).BackgroundColor.ColorName;
      FrameworkUnitTestAssertion.Assert(actualColor.Equals(rgbColor), $"Fail: Step/Shape background color: Expected: {rgbColor}, Actual: {actualColor}");
    }
    public void AssertStepType(string stepType)
    {      
      FrameworkUnitTestAssertion.Assert(DisplayData.StepType.Equals(stepType), $"Fail: Step/Shape Type: Expected '{stepType}', Actual: {DisplayData.StepType}");
    }

    public void AssertStepNameOrLabel(string stepName)
    {      
      FrameworkUnitTestAssertion.Assert(DisplayData.StepName.Equals(stepName), $"Fail: Step/Shape Name: Expected '{stepName}', Actual: {DisplayData.StepName}");
    }
  }

  /// <summary>
  /// The canvas holder is located once, in the constructor, and the tile control built from it is
  /// cached.
  /// </summary>
  public class DiagramTilePart : BaseSilverPart
  {
    private IWebElement canvasHolder = null;
    private DiagramTileControl tileControl = null;
    public DiagramTilePart(BasePage page, string componentId) : base(page, componentId)
    {
      canvasHolder = _driver.GetWaitableDriver().GetElementByCssSelector(SilverPartLayoutElement, ".diagram-tile-part", false);     
    }

    public DiagramTileControl Tile
    {
      get
      {
        if (tileControl == null)
        {
          tileControl = new DiagramTileControl(this, canvasHolder);
        }
        return tileControl;
      }
    }
  }
}
