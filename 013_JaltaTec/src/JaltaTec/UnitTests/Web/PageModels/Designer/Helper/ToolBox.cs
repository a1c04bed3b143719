/*
 * Base for designer toolboxes: a searchable tree of steps or types that tests drag onto a designer
 * surface, and whose entries can be marked as favorites. A drag first narrows the tree through the
 * search box, then holds the pointer on the tree node and releases it over a layout, a canvas, an
 * input-data surface or a page point. Every drag ends by asserting that no error dialog appeared.
 * Subclasses share the container and the lazily built NodeTree, which they may override.
 */
using System;
using System.Drawing;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.Portal.LeftPanel;

namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    public class ToolBox : BaseSubPage
    {
        #region Declaration of Variable
        public SearchBox SearchBox;
        private readonly BaseDesignerPage baseDesignerPage;
        protected readonly IWebElement container = null;
        protected TreeView nodeTree = null;
        #endregion

        #region CTOR
        public ToolBox(BaseDesignerPage designerPage, IWebElement toolBoxContainer) : base(designerPage)
        {
            baseDesignerPage = designerPage;
            container = toolBoxContainer;
            SearchBox = new SearchBox(_driver, toolBoxContainer);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Created on first use with both TreeView flags false and then cached. DataSamples
        /// overrides this with a tree built using true, true.
        /// </summary>
        public virtual TreeView NodeTree => nodeTree ?? (nodeTree = new TreeView(_driver, container, false, false));
        #endregion

        #region Helper Functions

        /// <summary>
        /// Drag and drop the Step on the Flow(Designer)
        /// </summary>
        /// <param name="controlName">Step name</param>
        /// <param name="layout">Layout of the new step / Flow Node Position</param>
        /// <param name="coordinates">What position on the Rectangle do you want to drop the element to.</param>
        /// <param name="useOffset">False drops at the coordinates as a point of the page rather than through the layout.</param>
        public void DragAndDrop(string controlName, BaseLayout layout, Point coordinates = default, bool findBySearch = true, bool useOffset = true)
        {
            // An earlier filter is removed before the new text is entered and submitted, so the
            // tree shows only matches for this name.
            if (findBySearch)
            {
                SearchBox.Remove();
                SearchBox.Text = controlName;
                SearchBox.Submit();
            }

            Actions move = new Actions(_driver);
            // The pointer is pressed on the node element while it is in hand, and the drop is
            // performed separately afterwards.
            NodeTree.PerformActionOnNode(controlName, e => move.ClickAndHold(e));

            // With useOffset the layout decides where the drop lands. Otherwise coordinates are
            // used as a page location, and the default Point drops at 0, 0.
            if (useOffset)
                layout.PerformDrop(move, coordinates);
            else
                move.MoveToLocation(coordinates.X, coordinates.Y).Release().Build().Perform();
            // GetErrorDialog is called a second time only to fill the message with the error
            // details.
            FrameworkUnitTestAssertion.Assert(GetErrorDialog() == null, $"Getting error while dragging the control '{controlName}' Error: '{GetErrorDialog()?.GetErrorDetails()}'");
        }

        public string DragAndDropOnCanvas(string stepName, Point coordinates = default, bool findBySearch = true)
        {
            IWebElement canvasHolder = null;
            baseDesignerPage.PerformActionOnRootElement(rootElement =>
            {
                canvasHolder = rootElement.FindElementSafe(By.TagName("canvas"));
            });
            ExecuteDragAndDrop(stepName, coordinates, findBySearch, canvasHolder);
            // Returns the page's selected step id after the drop, which ties the result to
            // whatever step the designer selects.
            return baseDesignerPage.GetSelectedStepId;
        }

        public void DragAndDropOnInputDataDesigner(string typeName, Point coordinates = default, bool findBySearch = true)
        {
            IWebElement designerSurface = null;
            baseDesignerPage.PerformActionOnRootElement(rootElement =>
            {
                // Waits up to 10 for the designer surface. The drag then uses a freshly built tree
                // instead of the cached one.
                designerSurface = rootElement.FindElementSafeWithWait(By.ClassName("dpc-designer-surface"), 10);
            });
            ExecuteDragAndDrop(typeName, coordinates, findBySearch, designerSurface, true);
        }

        private void ExecuteDragAndDrop(string stepName, Point coordinates, bool findBySearch, IWebElement surface, bool newNodeTree = false)
        {
            if (findBySearch)
            {
                SearchBox.Remove();
                SearchBox.Text = stepName;
                SearchBox.Submit();
            }

            Actions move = new Actions(_driver);
            if (newNodeTree)
            {
                // A new TreeView with both flags true is built for each drag of this kind; it is
                // not stored in nodeTree.
                new TreeView(_driver, container, true, true).PerformActionOnNode(stepName, e => move.ClickAndHold(e));
            }
            else
            {
                NodeTree.PerformActionOnNode(stepName, e => move.ClickAndHold(e));
            }

            // The release point is given as offsets relative to the surface element, not as page
            // coordinates.
            move.MoveToElement(surface, coordinates.X, coordinates.Y).Release().Build().Perform();
            FrameworkUnitTestAssertion.Assert(GetErrorDialog() == null, $"Getting error while dragging the step '{stepName}' Error: '{GetErrorDialog()?.GetErrorDetails()}'");
        }

        public void ClickOnFavoriteStarIcon(string component, string parentNode = null)
        {
            DoSafeFromStaling(() =>
            {
                Action<IWebElement> asd = s =>
                {
                    // Climbs from the node element to its enclosing ".jstree-node" and looks for
                    // the star there. A node without a star is skipped silently.
                    var favIcons = s.FindParent(".jstree-node").FindElementSafe(By.CssSelector(".dp-favorite-icon .dpc-icon"));
                    if (favIcons == null)
                        return;
                    // Scrolls the star into view and hovers over it before clicking.
                    favIcons.ScrollTo().Hover().Click();
                };

                // With a parentNode given, the component is looked up as that parent's child
                // instead of anywhere in the tree.
                if (string.IsNullOrEmpty(parentNode))
                    NodeTree.PerformActionOnNode(component, asd);
                else
                    NodeTree.PerformActionOnChildNode(parentNode, component, asd);
            });
        }

        public void EditFavorites(string component)
        {
            // Clicking the star must come first, because the favorite layer that opens is then set
            // to the Advanced type.
            ClickOnFavoriteStarIcon(component);
            var favoriteEdit = new FavoriteIconLayer(this);
            favoriteEdit.SelectType(FavoriteType.Advanced);
        }
        #endregion
    }
}
