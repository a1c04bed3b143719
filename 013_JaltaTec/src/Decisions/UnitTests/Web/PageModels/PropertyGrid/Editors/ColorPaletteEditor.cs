/*
 * Page model for the color-palette editor in a property grid. Action buttons (edit, move left or
 * right, remove) and the add button are found inside the editor's field container. Each color
 * already added is a swatch fill element, and the methods identify it by its computed
 * background-color string. The query and assert methods poll with WaitUntil and keep the last
 * result, so a swatch that renders late is still found. SelectColor accepts hex input and converts
 * it before matching, while the other methods expect the browser's color string as given.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Utilities.FrameworkUnitTests;

using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

using OpenQA.Selenium;
using JaltaTec.UnitTests;

#endregion

namespace Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors
   {
   public class ColorPaletteEditor : BaseEditor
      {
      #region Constructor

      public ColorPaletteEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

      #endregion

      #region Locators

      /// <summary>
      /// Re-read from FieldContainer on every access, so each action lookup sees the current DOM.
      /// </summary>
      private IWebElement ColorPalette { get { return FieldContainer.FindElementSafe(By.ClassName("dp-color-palette-controls")); } }

      #endregion

      #region Object's

      public bool IsActionEnable(ColorPaletteAction action)
         {
         // The lookup finds the icon, but clickability is tested on the enclosing
         // .dp-color-palette-controls__button ancestor, which is the element that becomes enabled
         // or disabled.
         return GetAction(action).FindParent(".dp-color-palette-controls__button").IsClickable();
         }

      private IWebElement GetAction(ColorPaletteAction action)
         {
         // Left maps to the "up" class and Right to the "down" class. Remove and any value not
         // listed fall to the remove button.
         switch (action)
            {
            case ColorPaletteAction.Edit:
               return ColorPalette.FindElementSafe(By.ClassName("dpc-list-item__edit"));
            case ColorPaletteAction.Left:
               return ColorPalette.FindElementSafe(By.ClassName("dpc-list-item__up"));
            case ColorPaletteAction.Right:
               return ColorPalette.FindElementSafe(By.ClassName("dpc-list-item__down"));
            case ColorPaletteAction.Remove:
            default:
               return ColorPalette.FindElementSafe(By.ClassName("dpc-list-item__remove"));
            }
         }
      #endregion

      #region Asserts

      public void AssertDisabledAction(ColorPaletteAction[] actions, string failMessage)
         {
         // Each action is checked and asserted on its own. The action name is added to the message
         // so the one that failed is reported.
         foreach (ColorPaletteAction action in actions)
            {
            bool result = !IsActionEnable(action);
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, {action} is not disabled.");
            }
         }
      public void AssertEnabledAction(ColorPaletteAction[] actions, string failMessage)
         {
         foreach (ColorPaletteAction action in actions)
            {
            bool result = IsActionEnable(action);
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, {action} is not enabled.");
            }
         }
      #endregion

      #region Actions

      public void ClickOnAction(ColorPaletteAction action)
         {
         GetAction(action).Click();
         }
      public void AddColor()
         {
         IWebElement addButton = FieldContainer.FindElementSafe(By.ClassName("dpc-list-item__add"));
         addButton.Click();
         }

      #endregion

      #region Verifications

      /// <summary>
      /// Holds only swatch fills. Their order in the DOM is the order AssertAddedColor compares
      /// against.
      /// </summary>
      private IWebElement[] AllAddedColors => FieldContainer.FindElementsSafe(By.ClassName("dp-color-swatch__fill")).ToArray();

      public int AddedColorsCount => AllAddedColors.Count();

      private IWebElement GetAddedColor(string rgbaColorValue)
         {
         // Exact string match on the computed background-color, so the caller must pass the
         // browser's own format. Returns null when no swatch matches.
         return AllAddedColors.FirstOrDefault(i => i.GetCssValue("background-color") == rgbaColorValue);
         }
      public bool IsColorAdded(string rgbaColorValue, int timeout = 10)
         {
         bool result = false;
         WaitUntil(() =>
         {
            IWebElement element = GetAddedColor(rgbaColorValue);
            return result = element != null && element.Displayed;
         }, timeout: TimeSpan.FromSeconds(timeout));

         return result;
         }

      public void AssertAddedColor(string[] rgbaColorValues, string failMessage, int timeout = 5)
         {
         bool result = false;
         List<string> actualColors = new List<string>();
         // Each poll clears and refills actualColors, so the failure message shows the colors read
         // on the last attempt. The comparison depends on order: red,blue does not match blue,red.
         DoSafeFromStaling(() =>
         {
            WaitUntil(() =>
            {
               actualColors.Clear();
               actualColors.AddRange(AllAddedColors.Select(i => i.GetCssValue("background-color")));
               return result = actualColors.SequenceEqual(rgbaColorValues);
            }, timeout: TimeSpan.FromSeconds(timeout));
         });
         
         FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected added colors are {string.Join(",", rgbaColorValues)}, but getting {string.Join(",", actualColors)}");
         }

      public ColorPaletteEditor SelectColor(string colorValue)
         {
         // Any value containing '#' is passed through WebTestsHelper.HexToRGB before matching
         // against computed swatch colors. Other values are used unchanged.
         if (colorValue.Contains("#"))
            {
            colorValue = WebTestsHelper.HexToRGB(colorValue);
            }
         FrameworkUnitTestAssertion.Assert(IsColorAdded(colorValue), "Fail: " + colorValue + " color is not added unable to click on it.");
         // The swatch is looked up again after the wait rather than reusing one from IsColorAdded.
         // The method returns this so calls can be chained.
         GetAddedColor(colorValue).Click();

         return this;
         }
      public void AssertSelectedColor(string rgbaColorValue, int timeout = 10)
         {
         bool result = false;
         WaitUntil(() =>
         {
            // The selected marker class is on the parent .dp-color-swatch, not on the fill element
            // that the color is matched on.
            IWebElement element = GetAddedColor(rgbaColorValue).FindParent(".dp-color-swatch");
            return result = element.HasClass("dp-color-swatches__swatch--selected");
         }, timeout: TimeSpan.FromSeconds(timeout));

         FrameworkUnitTestAssertion.Assert(result, $"{rgbaColorValue} color is not selected,");
         }

      #endregion
      }
   }
