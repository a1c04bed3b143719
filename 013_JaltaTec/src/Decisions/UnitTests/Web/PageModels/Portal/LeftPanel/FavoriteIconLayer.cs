/*
 * Page model for the favourite-icon layer in the portal's left panel. The constructor looks up the
 * layer element once, and the other members search inside it. Each favourite type is one link
 * found by its visible text. The check and assert methods poll with WaitUntil and keep the outcome
 * of the last poll, so a layer or link that appears late is still found.
 */
#region Imports

using System;
using System.Linq;

using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;

using OpenQA.Selenium;

#endregion

namespace Decisions.UnitTests.Web.PageModels.Portal.LeftPanel
   {
   public class FavoriteIconLayer : BaseSubPage
      {
      /// <summary>
      /// Found once in the constructor and never looked up again. It can be null, or go stale if
      /// the page redraws the layer.
      /// </summary>
      private IWebElement layer;

      #region Constructor

      public FavoriteIconLayer(BasePage page) : base(page)
         {
         layer = FindElementByCss(".dp-favorite-icon__layer");
         }

      #endregion

      public bool IsFilterLayerDisplayed(int timeout = 10)
         {
         bool result = false;
         WaitUntil(() =>
         {
            // The null and stale checks come before Displayed, so a missing or detached layer
            // counts as not shown for that poll.
            return result = layer != null && !layer.IsStale() && layer.Displayed;
         }, timeout: TimeSpan.FromSeconds(timeout));
         return result;
         }
      private IWebElement[] AllFavoriteType => layer.FindElementsSafe(By.ClassName("dp-favorite-icon__link")).ToArray();
      private IWebElement GetFavoriteType(FavoriteType type)
         {
         string name = EnumUtility.GetName(typeof(FavoriteType), type);
         // Matches on the exact link text. The text must equal the name EnumUtility.GetName gives
         // for the value. Returns null when no link matches.
         return AllFavoriteType.FirstOrDefault(i => i.Text == name);
         }

      public void SelectType(FavoriteType type)
         {
         IWebElement favoriteType = null;
         #region wait until element is available
         // Polls until the link exists and is displayed, so the click below runs on an element
         // that was visible at the last check.
         WaitUntil(() =>
         {
            favoriteType = GetFavoriteType(type);
            return favoriteType != null && favoriteType.Displayed;
         });
         #endregion
         favoriteType.ActionClick();
         }
      public void AssertIsTypeSelected(FavoriteType type, string failMessage, int timeout = 10)
         {
         bool result = false;
         WaitUntil(() =>
         {
            // A type counts as selected when its link has the active modifier class. The link's
            // text is not used for this.
            return result = GetFavoriteType(type).HasClass("dp-favorite-icon__link--active");
         }, timeout: TimeSpan.FromSeconds(timeout));

         FrameworkUnitTestAssertion.Assert(result, failMessage);
         }
      }
   }
