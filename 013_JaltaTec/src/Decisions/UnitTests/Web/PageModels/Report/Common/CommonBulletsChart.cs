/*
 * Page model for a bullet chart inside a report view. The container element is kept from the
 * constructor, and every lookup searches its SVG text and measure elements. Text nodes are split
 * by their attributes: those with dominant-baseline and no x are axis labels, and displayed ones
 * without dominant-baseline are bullet labels. Clicks go to a bullet by label position or by
 * measure index. The asserts compare label and legend lists in order without waiting.
 */
#region Imports

using System;
using System.Data;
using System.Linq;

using TorveNor.Utilities.FrameworkUnitTests;

using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

#endregion

namespace Decisions.UnitTests.Web.PageModels.Report.Common
   {
   public class CommonBulletsChart : BaseChartsView
      {
      public bool IsHorizontal { get; set; }

      #region Fields

      private IWebElement bulletsChartContainer = null;

      #endregion

      #region Default constructor

      public CommonBulletsChart(IWebElement parent, BasePage page) : base(parent, page)
          {
          // The parent passed in is used as the chart container. IsContainerStale reports whether
          // that stored element has left the DOM.
          bulletsChartContainer = parent;
          }

      #endregion

     #region Methods
      internal bool IsContainerStale
          {
          get { return bulletsChartContainer.IsStale(); }
         }

      #endregion

      #region Bullets Chart HMI's

      protected override IWebElement[] AllAxisLabel
         {
         get
            {
            // Axis labels are text nodes that carry dominant-baseline and have no x attribute.
            // This keeps them apart from AllBulletLabels.
            return bulletsChartContainer.FindElementsSafe(By.TagName("text"))
                .Where(i => i.HasAttribute("dominant-baseline") && !i.HasAttribute("x")).ToArray();
            }
         }
      private IWebElement[] AllBulletLabels
         {
         // Only displayed text nodes without dominant-baseline count as bullet labels, so hidden
         // ones drop out of the lists compared in the asserts.
         get { return bulletsChartContainer.FindElementsSafe(By.TagName("text")).Where(i => i.Displayed && !i.HasAttribute("dominant-baseline")).ToArray(); }
         }
      private IWebElement[] AllBulletMeasurs
         {
         get { return bulletsChartContainer.FindElementsSafe(By.ClassName("dp-bullet-chart__measure")).ToArray();  }
       }

      #endregion

      #region Object's

      private IWebElement GetLabelByText(string text)
         {
         return AllBulletLabels.FirstOrDefault(x => x.Text.Equals(text));
         }

      #endregion

      #region Bullets Chart Actions

      public void ClickOnBulletByLabel(string label)
         {
         Actions action = new Actions(_driver);
         IWebElement bulletslabel = GetLabelByText(label);
         // MoveToElement goes to the label's centre, and the offset of one label width moves right
         // along the same row. For an 80-pixel label the click lands 80 pixels right of its
         // centre, 40 past its right edge, on the bullet bar.
         action.MoveToElement(bulletslabel).MoveByOffset(bulletslabel.Size.Width, 0).Click().Build().Perform();
         }
      public void ClickOnBulletMeasurs(int index)
         {
         // The index follows DOM order of the measure elements. An index outside the array throws
         // IndexOutOfRangeException.
         AllBulletMeasurs[index].Click();
         }
      #endregion

      #region Asserts

      public void AssertBulletLabels(string[] labelList)
         {
         string[] actualLabels = AllBulletLabels.Select(x => x.Text).ToArray();
         // SequenceEqual depends on order and count, so a missing, extra or reordered label fails.
         FrameworkUnitTestAssertion.Assert(actualLabels.SequenceEqual(labelList), "Fail: Bullets labels not matching, Expected : " + String.Join(", ", labelList) + ", Actual : " + String.Join(", ", actualLabels));
         }
      public void AssertChartLegends(string[] expectedLegends)
         {
         string[] actualLegends = bulletsChartContainer.FindElementsSafe(By.ClassName("dp-legend__title")).Select(x => x.Text).ToArray();
         FrameworkUnitTestAssertion.Assert(actualLegends.SequenceEqual(expectedLegends), "Fail: Chart legends not matching, Expected : " + String.Join(", ", expectedLegends) + ", Actual : " + String.Join(", ", actualLegends));
         }
      #endregion
      }
   }
