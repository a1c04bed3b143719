/*
 * Drives the page designer in a browser through Selenium to check three features: background
 * settings on a page's root grid layout, the header's control-edges toggle, and an areas chart
 * part's data source. Each test passes a lambda to WebTestRunner.RunTest, builds a PageDesigner
 * from a folder id and a page id, and then works through page-model objects in a fixed order: open
 * a side panel, select a node in the explorer tree, read or set an editor found by data path or
 * label, then assert on the rendered element. The background test saves the page and checks it at
 * runtime twice, and restores a named checkpoint in its finally block so that the defaults it
 * asserts at the start hold on the next run. The other two tests close the designer without any
 * checkpoint restore.
 */
using System;
using System.Drawing;
using TorveNor.Design.Properties;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Editors;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using Welnotec.Components;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    [TestFixture]
    public partial class PageDesignerWebTest : BaseUnitTest
    {

        /// <summary>
        /// Walks the root GridLayout's background type through Color, Transparent, Image from the
        /// library, Image by URL, and a gradient color, asserting both the property grid and the
        /// container's computed CSS after each change. After the URL image and again after the
        /// gradient it saves, opens the page at runtime, and checks that the same styles survived.
        /// The second designer session expects "Image" as the starting background type, so it only
        /// passes if the first save succeeded.
        /// </summary>
        [Test]
        public void RootContainerBackgroundTypeTest()
        {
            // The driver handed to this lambda is shared by every page model below, including the
            // HomePage objects created after saving, so they all act on the same browser session.
            WebTestRunner.RunTest(driver =>
            {
                // The first id is the designer folder shared by the fixture and the second is the
                // page under test; the same pair is used to reopen the designer for the gradient
                // step.
                PageDesigner designer = new PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID, "a49a6b97-6cfa-11eb-9b53-0c9d9266b5e4",
                    "admin@company.example", "admin");
                designer.WaitUntilSpinnerGone();

                // Everything after the designer opens runs inside try so the finally block can
                // restore the page to its checkpoint even when an assertion throws part way
                // through; without it, a failed run would leave the saved background and change
                // the defaults the next run asserts.
                try
                {
                    // The root container is looked up by its element id, and the same id is used
                    // later to find it on the runtime page.
                    GridLayout gridLayoutRootContainer = designer.GetContainerById<GridLayout>("af6500b6-36c7-4bf2-8bfc-ae612221f6e7");
                    FrameworkUnitTestAssertion.Assert(gridLayoutRootContainer.IsLoaded,
                        "Fail: GridLayout root container is not loaded on the page designer.");
                    // The properties panel is opened before a node is selected so the editors for
                    // the selected node can be read once loading finishes.
                    designer.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    designer.RightSideBar.WaitForLoading();

                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    // Selecting the root container by its explorer label decides which element's
                    // properties the right panel shows; every data path below such as
                    // [View,BackgroundType] is resolved against that selection.
                    designer.LeftSideBar.Explorer.NodeTree.Click("Root Container [GridLayout]");

                    designer.RightSideBar.WaitForLoading();
                    // The View group is expanded so its background editors exist before they are
                    // looked up by data path.
                    designer.RightSideBar.Properties.Expand(new[] { "View" });
                    ComboEditor backgroundTypeEditor = designer.RightSideBar.Properties.GetEditorByDataPath<ComboEditor>("[View,BackgroundType]");
                    
                    string selectedBackGroundType = backgroundTypeEditor.Text;
                    // Transparent is the expected starting value only because the finally block
                    // reverts the page after each run.
                    FrameworkUnitTestAssertion.Assert(selectedBackGroundType == "Transparent",
                        $"Fail: Not getting expected default selected background type for GridLayout root container at design time, expected selected item as 'Transparent' but getting '{selectedBackGroundType}'");
                    //Background type as Color
                    backgroundTypeEditor.ClickOnDropDownButton();
                    // Choosing Color makes the BackgroundDesignerColor editor appear, which the
                    // next lookup depends on.
                    backgroundTypeEditor.SelectItem("Color");

                    ColorEditor backgroundDesignerColorEditor =
                        designer.RightSideBar.Properties.GetEditorByDataPath<ColorEditor>("[View,BackgroundDesignerColor]");
                    backgroundDesignerColorEditor.Pick();

                    // Waits up to ten seconds for the portal spinner so the color picker dialog
                    // has rendered before it is wrapped.
                    designer.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    
                    ColorPickerDialog colorPickerDialog = new ColorPickerDialog(designer);
                    // Solid Color must be the tab open by default; the gradient step later has to
                    // switch tabs explicitly.
                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.TabControl.IsTabSelectedWithWait("Solid Color", 5),
                                                    "Fail: 'Solid Color' tab is not selected as default on the Pick Color' dialog.");
                    
                    // The hex value #FF0000 is given with a wait of 10, and the dialog's current
                    // color is then checked in its rgba form, rgba(255, 0, 0, 1), which is the
                    // form computed CSS reports.
                    colorPickerDialog.PickColor("#FF0000", 10);
                    colorPickerDialog.AssertCurrentColor("rgba(255, 0, 0, 1)");

                    colorPickerDialog.Pick();

                    // Waiting for the dialog's spinner before asserting it closed avoids reading
                    // the dialog while the pick is still being applied.
                    colorPickerDialog.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(),
                                                      "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");

                    designer.WaitUntilSpinnerGone();

                    // The editor is looked up again after the dialog closes rather than reusing
                    // the reference from before the pick, so the preview is read from the grid as
                    // it now stands.
                    backgroundDesignerColorEditor = designer.RightSideBar.Properties.GetEditorByDataPath<ColorEditor>("[View,BackgroundDesignerColor]");
                    backgroundDesignerColorEditor.AssertSolidColorPreview("rgba(255, 0, 0, 1)",
                                                                          "after selecting a solid color at design time.");

                    // The color is checked on the live container element as well as on the editor,
                    // because the grid preview and the designer canvas are separate renderings.
                    gridLayoutRootContainer.AssertCssStyle("background-color", "rgba(255, 0, 0, 1)",
                        "Fail: Given solid background color is not applied on grid layout root container at design time.");

                    // Background Type as transparent
                    backgroundTypeEditor.ClickOnDropDownButton();
                    // Switching back to Transparent should remove both the color editor and the
                    // image editor from the grid.
                    backgroundTypeEditor.SelectItem("Transparent");
                    backgroundTypeEditor.WaitUntilSpinnerGone();

                    // The first absence check waits up to five seconds for the grid to re-render;
                    // the second check at the next step runs without a wait because by then the
                    // grid has settled.
                    FrameworkUnitTestAssertion.Assert(!designer.RightSideBar.Properties.HasEditorByPathWithWait("[View,BackgroundDesignerColor]", 5),
                        "Fail: Color picker editor is still displayed after selecting 'Transparent' as background type.");
                    FrameworkUnitTestAssertion.Assert(!designer.RightSideBar.Properties.HasEditorByPath("[View,BackgroundImage]"),
                        "Fail: Image picker editor is still displayed after selecting 'Transparent' as background type.");

                    // At design time a Transparent background is expected to compute as opaque
                    // white, rgba(255, 255, 255, 1), not a transparent value; the trailing 10
                    // allows time for the style to update.
                    gridLayoutRootContainer.AssertCssStyle("background-color", "rgba(255, 255, 255, 1)",
                        "Fail: Expected background color is not applied on gridLayout root container at design time after selecting 'Transparent' as background type.",
                        10);

                    // Background Type as Image
                    backgroundTypeEditor.ClickOnDropDownButton();
                    // Choosing Image brings up the BackgroundImage editor and must hide the color
                    // editor, which the assertion after the lookup confirms.
                    backgroundTypeEditor.SelectItem("Image");

                    ImagePickerEditor backgroundImage = designer.RightSideBar.Properties.GetEditorByDataPath<ImagePickerEditor>("[View,BackgroundImage]");
                    FrameworkUnitTestAssertion.Assert(!designer.RightSideBar.Properties.HasEditorByPath("[View,BackgroundDesignerColor]"),
                        "Fail: Color picker editor is still displayed after selecting 'Image' as background type. ");
                    
                    backgroundImage.PickValue();
                    designer.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // A fresh dialog wrapper is created after the portal spinner is gone; the
                    // library source is chosen before searching because the search works within
                    // the selected source.
                    ImagePickerDialog imagePickerDialog = new ImagePickerDialog(designer);
                    imagePickerDialog.SelectSource(ImageSource.Library);
                    imagePickerDialog.SearchAndselectIcon("youtube-logo");

                    imagePickerDialog.ClickOnPickButton();
                    FrameworkUnitTestAssertion.Assert(imagePickerDialog.IsDialogClosed(),
                        "Fail: 'Pick Image' dialog does not get closed after clicking on 'Pick' button.");

                    // The editor is fetched again after the dialog closes, as with the color
                    // editor, before its selected title is compared.
                    backgroundImage = designer.RightSideBar.Properties.GetEditorByDataPath<ImagePickerEditor>("[View,BackgroundImage]");
                    // The title carries a size suffix, _100_100.png, while the CSS below requests
                    // width and height 48, so the editor's title and the rendered URL name the
                    // image differently.
                    backgroundImage.AssertSelectedImageTitle("youtube-logo_100_100.png",
                        "Fail: Selected image title is not matching on image picker editor.", 10);

                    // The expected design-time style is a url() around the site's base URL plus
                    // the SVG image handler with the encoded file reference and a 48 by 48 size,
                    // so the assertion depends on Helpers.GetBaseUrl matching the host the driver
                    // is using.
                    string imageCssText = $"url(\"{Helpers.GetBaseUrl()}/Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.material-d%7Cyoutube-logo_100_100.png&width=48&height=48\")";
                    gridLayoutRootContainer.AssertCssStyle("background-image", imageCssText,
                        "Fail: Given background image is not applied on GridLayout root container at design time.",
                        10);
                    
                    // Background image by URL
                    backgroundImage.PickValue();
                    // The same image editor is reused to open the dialog a second time, and a new
                    // ImagePickerDialog wrapper is built for the new dialog instance.
                    designer.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    imagePickerDialog = new ImagePickerDialog(designer);
                    imagePickerDialog.SelectSource(ImageSource.URL);
                    const string imageUrlFromNewWindow = "https://www.company.example/wp-content/uploads/2020/11/logo.png";
                    // The URL is typed into the dialog and read back before picking, so a failed
                    // entry is reported here rather than as a wrong background later.
                    imagePickerDialog.URL = imageUrlFromNewWindow;
                    imagePickerDialog.AssertUrl(imageUrlFromNewWindow,
                        "Fail: Not getting entered URL under 'URL' input of 'Pick Image' dialog.", 10);

                    imagePickerDialog.ClickOnPickButton();

                    FrameworkUnitTestAssertion.Assert(imagePickerDialog.IsDialogClosed(),
                        "Fail: 'Pick Image' dialog does not get closed after clicking on 'Pick' button.");

                    backgroundImage = designer.RightSideBar.Properties.GetEditorByDataPath<ImagePickerEditor>("[View,BackgroundImage]");
                    backgroundImage.AssertSelectedImageTitle(imageUrlFromNewWindow,
                        "Fail: Selected image title is not matching on image picker editor after selecting image via URL.", 10);

                    // Here the expected value is the bare URL with an extra trailing false
                    // argument, unlike the runtime check further down, which expects the full
                    // url("...") form with no such flag.
                    gridLayoutRootContainer.AssertCssStyle("background-image", imageUrlFromNewWindow,
                        "Fail: Given background image via URL is not applied on GridLayout root container at design time.", 10, false);

                    // Background image alignment
                    ComboEditor horizontalAlignmentEditor =
                        designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Background Horizontal Alignment");
                    ComboEditor verticalAlignmentEditor =
                        designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Background Vertical Alignment");

                    // A new image background should start centered on both axes; note that the
                    // vertical editor reads "Center" while the matching enum value asserted below
                    // is LabelVerticalAlignment.Middle.
                    string selectedValue = horizontalAlignmentEditor.GetCurrentValue();
                    FrameworkUnitTestAssertion.Assert(selectedValue == "Center",
                        "Fail: 'Center' is not selected by default for 'Background Horizontal Alignment' property.");

                    selectedValue = verticalAlignmentEditor.GetCurrentValue();
                    FrameworkUnitTestAssertion.Assert(selectedValue == "Center",
                        "Fail: 'Center' is not selected by default for 'Background Vertical Alignment' property.");

                    gridLayoutRootContainer.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Center,
                                                    "Fail: Given background image to gridLayout root container at design time is not horizontally aligned to given alignment.");
                    gridLayoutRootContainer.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Middle,
                                                  "Fail: Given background image to gridLayout root container at design time is not vertically aligned to given alignment.");

                    // Selecting left and bottom for horizontal and vertical alignment respectively
                    horizontalAlignmentEditor.ClickOnDropDownButton();
                    // Each alignment list must hold exactly three items; the values used in this
                    // test are Left, Center and Right horizontally and Top, Center and Bottom
                    // vertically.
                    horizontalAlignmentEditor.AssertListItemsCount(3,
                                "Fail: Not getting expected count of items under 'Background Horizontal Alignment' list.", 5);
                    horizontalAlignmentEditor.SelectItem("Left");

                    verticalAlignmentEditor.ClickOnDropDownButton();
                    verticalAlignmentEditor.AssertListItemsCount(3,
                                "Fail: Not getting expected count of items under 'Background Vertical Alignment' list.", 5);
                    verticalAlignmentEditor.SelectItem("Bottom");

                    // After choosing Left and Bottom, the rendered image position is checked
                    // against LabelAlignment.Left and LabelVerticalAlignment.Bottom.
                    gridLayoutRootContainer.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Left,
                                "Fail: Given background image to gridLayout root container at design time is not horizontally aligned to given alignment.");
                    gridLayoutRootContainer.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Bottom,
                                "Fail: Given background image to gridLayout root container at design time is not vertically aligned to 'given alignment.");
                    
                    // Selecting right and top for horizontal and vertical alignment respectively
                    horizontalAlignmentEditor.ClickOnDropDownButton();
                    // The opposite corner, Right and Top, is set next; this is the alignment the
                    // stretch checks and the runtime page later expect to be kept.
                    horizontalAlignmentEditor.SelectItem("Right");

                    verticalAlignmentEditor.ClickOnDropDownButton();
                    verticalAlignmentEditor.SelectItem("Top");

                    gridLayoutRootContainer.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right,
                                "Fail: Given background image to gridLayout root container at design time is not horizontally aligned to given alignment.");
                    gridLayoutRootContainer.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top,
                                "Fail: Given background image to gridLayout root container at design time is not vertically aligned to given alignment.");

                    // Background image stretch
                    FrameworkUnitTestAssertion.Assert(!gridLayoutRootContainer.IsBackgroundImageStretched(),
                                                     "Fail: Given background image is stretched by default.");

                    // The image must not be stretched by default; the stretch flag is then set to
                    // true and back to false, and the container's spinner is awaited after each
                    // change before the stretch state is read.
                    BoolEditor backgroundImageStretch = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Background Image Stretch");
                    backgroundImageStretch.Value = true;
                    gridLayoutRootContainer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(gridLayoutRootContainer.IsBackgroundImageStretched(),
                                "Fail: Given background image is not stretched after passing value as true to its 'Background Image Stretch' property.");

                    backgroundImageStretch.Value = false;
                    gridLayoutRootContainer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(!gridLayoutRootContainer.IsBackgroundImageStretched(),
                                        "Fail: Given background image is stretched after passing value as false to its 'Background Image Stretch' property.");
                    // After stretch is turned off again, the Right and Top alignment chosen
                    // earlier must still apply, so clearing stretch must not reset alignment.
                    gridLayoutRootContainer.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right,
                                "Fail: Given background image to gridLayout root container is not horizontally aligned to given alignment at design time " +
                                "after setting value as false to its 'Background Image Stretch' property .");
                    gridLayoutRootContainer.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top,
                                "Fail: Given background image to gridLayout root container is not vertically aligned to given alignment at design time " +
                                "after setting value as false to its 'Background Image Stretch' property .");

                    // Closing the designer with unsaved changes brings up the registration dialog,
                    // and saving it is what persists the background for the runtime checks.
                    designer.Header.ClickOnCloseIcon();

                    ElementRegistrationDialog registrationDialog = new ElementRegistrationDialog(designer);
                    registrationDialog.Save();
                    designer.WaitUntilSpinnerGone();

                    // Verifying on "PageForBackGroundTypeTesting" page
                    HomePage home = new HomePage(driver);
                    // The runtime check opens the test page from the top navigation bar; the wait
                    // below is called on the designer object, which drives the same browser.
                    home.TopBar.NavigationBar.ClickOnPage("PageForBackGroundTypeTesting");
                    designer.WaitUntilSpinnerGone();

                    // The root container is looked up again by the same id on the home page,
                    // because the design-time reference no longer points at the rendered page.
                    gridLayoutRootContainer = home.GetComponentByID<GridLayout>("af6500b6-36c7-4bf2-8bfc-ae612221f6e7");

                    FrameworkUnitTestAssertion.Assert(gridLayoutRootContainer.IsLoaded,
                        "Fail: GridLayout root container is not loaded on the page.");
                    // At runtime the background-image must be the full url("...") form of the
                    // entered URL, unlike the bare URL expected at design time.
                    imageCssText = $"url(\"{imageUrlFromNewWindow}\")";
                    gridLayoutRootContainer.AssertCssStyle("background-image", imageCssText,
                                                                 "Fail: Given background image via URL is not applied on GridLayout root container at runtime.", 10);

                    // The runtime page must show the same unstretched, Right and Top aligned image
                    // that was saved from the designer.
                    FrameworkUnitTestAssertion.Assert(!gridLayoutRootContainer.IsBackgroundImageStretched(),
                                        "Fail: Given background image is stretched after passing value as false to its 'Background Image Stretch' property.");

                    gridLayoutRootContainer.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right,
                                "Fail: Given background image to gridLayout root container is not horizontally aligned to given alignment at run time after setting " +
                                "value as false to its 'Background Image Stretch' property.");
                    gridLayoutRootContainer.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top,
                                "Fail: Given background image to gridLayout root container is not vertically aligned to given alignment at run time after setting " +
                                "value as false to its 'Background Image Stretch' property.");

                    // Gradient Color
                    designer = new PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID, "a49a6b97-6cfa-11eb-9b53-0c9d9266b5e4",
                        "admin@company.example", "admin");
                    // The designer is reopened on the same page for the gradient step; from here
                    // on the finally block reverts through this new designer instance.
                    designer.WaitUntilSpinnerGone();

                    designer.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    designer.RightSideBar.WaitForLoading();

                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    designer.LeftSideBar.Explorer.NodeTree.Click("Root Container [GridLayout]");

                    designer.RightSideBar.WaitForLoading();
                    designer.RightSideBar.Properties.Expand(new[] { "View" });
                    backgroundTypeEditor = designer.RightSideBar.Properties.GetEditorByDataPath<ComboEditor>("[View,BackgroundType]");

                    selectedBackGroundType = backgroundTypeEditor.Text;
                    // Image is expected here because the URL image was saved above, so this
                    // assertion checks that the first save persisted.
                    FrameworkUnitTestAssertion.Assert(selectedBackGroundType == "Image",
                        $"Fail: Not getting expected selected background type for GridLayout root container after editing it, expected selected item as 'Image'" +
                        $" but getting '{selectedBackGroundType}'");
                    //Background type as Color
                    backgroundTypeEditor.ClickOnDropDownButton();
                    // The steps that open the color editor repeat the solid-color flow above, but
                    // the dialog's tab is switched to Gradient Color instead of keeping the
                    // default.
                    backgroundTypeEditor.SelectItem("Color");

                    backgroundDesignerColorEditor =
                        designer.RightSideBar.Properties.GetEditorByDataPath<ColorEditor>("[View,BackgroundDesignerColor]");
                    backgroundDesignerColorEditor.Pick();

                    designer.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    colorPickerDialog = new ColorPickerDialog(designer);
                    colorPickerDialog.TabControl.SelectTab("Gradient Color");
                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.TabControl.IsTabSelectedWithWait("Gradient Color", 5),
                                                        "Fail: 'Gradient Color' tab is not selected on the Pick Color' dialog after clicking on it.");

                    // The first argument picks the gradient stop (0 or 1) and the second sets its
                    // value; values 14 and 92 are read back with a wait of 10 before picking.
                    colorPickerDialog.SetGradientColorValue(0, 14);
                    colorPickerDialog.SetGradientColorValue(1, 92);

                    colorPickerDialog.AssertGradientColorValue(0, 14,
                        "Fail: Not getting expected value under the first gradient color after entering value under the textbox.", 10);
                    colorPickerDialog.AssertGradientColorValue(1, 92,
                        "Fail: Not getting expected value under the second gradient color after entering value under the textbox.", 10);

                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(),
                                                      "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");

                    designer.WaitUntilSpinnerGone();

                    backgroundDesignerColorEditor = designer.RightSideBar.Properties.GetEditorByDataPath<ColorEditor>("[View,BackgroundDesignerColor]");
                    // The grid preview is checked against the same two stop values, 14 and 92.
                    backgroundDesignerColorEditor.AssertGradientColorPreview(14, 92, "after selecting gradient color.");

                    // Each stop value is divided by 100 in the computed style, so 14 becomes
                    // color-stop(0.14 …) and 92 becomes color-stop(0.92 …); the gradient runs from
                    // 0% 100% to 0% 0%, bottom to top, from black to white.
                    imageCssText = $"-webkit-gradient(linear, 0% 100%, 0% 0%, color-stop(0.14, rgb(0, 0, 0)), color-stop(0.92, rgb(255, 255, 255)))";
                    // This uses the container reference last obtained from the runtime page,
                    // identified by the same element id.
                    gridLayoutRootContainer.AssertCssStyle("background-image", imageCssText,
                        "Fail: Selected gradient background color is not applied on grid layout root container at design time.");

                    designer.Header.ClickOnCloseIcon();

                    // As in the first half, closing the designer triggers the registration dialog,
                    // and saving it persists the gradient.
                    registrationDialog = new ElementRegistrationDialog(designer);
                    registrationDialog.Save();
                    designer.WaitUntilSpinnerGone();

                    // Verifying on "PageForBackGroundTypeTesting" page
                    home = new HomePage(driver);
                    home.TopBar.NavigationBar.ClickOnPage("PageForBackGroundTypeTesting");
                    designer.WaitUntilSpinnerGone();

                    // The container is fetched again on the runtime page, and the same gradient
                    // string built above is expected there.
                    gridLayoutRootContainer = home.GetComponentByID<GridLayout>("af6500b6-36c7-4bf2-8bfc-ae612221f6e7");

                    FrameworkUnitTestAssertion.Assert(gridLayoutRootContainer.IsLoaded,
                        "Fail: GridLayout root container is not loaded on the page.");
                    gridLayoutRootContainer.AssertCssStyle("background-image", imageCssText,
                                                                 "Fail: Selected gradient background color is not applied on grid layout root container at runtime.");
                }
                finally
                {
                    // Restores the page to the named checkpoint whether the steps above passed or
                    // failed, so the next run again starts from a Transparent background.
                    designer.RevertToCheckPoint("PageForBackGroundTypeTestingCheckPoint");
                }
            });
        }

        /// <summary>
        /// Checks that the Show Control Edges sub action exists in the designer header and that
        /// switching it on and off changes how the flow part and report viewer part are drawn.
        /// </summary>
        [Test]
        public void ShowControlEdgesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Unlike the background test, this test uses its own folder id and page id, given
                // inline.
                PageDesigner designer = new PageDesigner(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3","b01432e7-deb0-11e9-97cb-902b34399dbf",
                    "admin@company.example", "admin");
                designer.WaitUntilSpinnerGone();

                // Two parts of different types are fetched by id so that the edge check covers
                // more than one kind of control.
                FlowRunSilverPart flowRunSilver = designer.GetComponentByID<FlowRunSilverPart>("96289492-a49a-412e-8a5e-8dd46b8e6d66");
                ReportViewerPart reportViewerPart = designer.GetComponentByID<ReportViewerPart>("a7c9332a-3d22-428b-b635-5968eb2bb91d");

                FrameworkUnitTestAssertion.Assert(designer.Header.HasShowControlEdgesSubAction(),
                    "Fail: 'Show Control Edges' sub action is not present by default.");

                // The edge state is checked before the toggle is used and again at 357 after it is
                // switched off, both times without the third argument that 353 passes as true.
                AssertControlEdges(flowRunSilver, reportViewerPart);

                // Set show 'control edges' property as true
                designer.Header.ShowControlEdges(true);
                AssertControlEdges(flowRunSilver, reportViewerPart, true);

                // Set show 'control edges' property as false
                designer.Header.ShowControlEdges(false);
                AssertControlEdges(flowRunSilver, reportViewerPart);

                // Set show 'control edges' property as true
                designer.Header.ShowControlEdges(true);

                // The toggle is left on when the designer is closed, and the closed check follows
                // with no save dialog step, unlike the other two tests.
                designer.Header.ClickOnCloseIcon();
                FrameworkUnitTestAssertion.Assert(designer.IsDesignerGetsClosed(),
                    "Fail: Page designer does not get closed after clicking on close.");
            });
        }
		
		/// <summary>
		/// Sets an areas chart part's source through the chart source picker, previews the page,
		/// saves, and then lists the page in a report viewer on the home page.
		/// </summary>
		[Test]
        public void AreasChartPartTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The folder and page ids here belong to the areas chart page and are separate
                // from the other tests' ids.
                PageDesigner designer = new PageDesigner(driver, "d82aac5a-893f-11ea-ab57-0c9d9266b5e4", "957e36a1-894f-11ea-ab57-0c9d9266b5e4",
                    "admin@company.example", "admin");
                designer.WaitUntilSpinnerGone();

                // The same name is used to find the tree node, to click it, and to match the
                // editor's selection afterwards.
                const string sourceEntity = "BasicTestReport";

                designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                // Selecting the chart node in the explorer sets which part's properties the right
                // panel shows, so the Source editor found below belongs to the chart.
                designer.LeftSideBar.Explorer.NodeTree.Click("Areas Chart [AreasChartPart]");
                designer.RightSideBar.WaitForLoading();

                // Set 'Source' as 'BasicTestReport' data source
                ChartSourcePickerEditor sourcePicker = designer.RightSideBar.Properties.GetEditorByDataLabel<ChartSourcePickerEditor>("Source");
                // Choosing the Pick entity action opens the chart source dialog, which is then
                // wrapped as a PickEntityDialog.
                sourcePicker.ClickOnEntityAction(EntityAction.Pick);
                // Pick Chart Source
                PickEntityDialog pickEntityDialog = new PickEntityDialog(designer);

                // The source node must be visible in the tree before it is clicked, so a missing
                // source fails with its own message rather than at the click.
                FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible(sourceEntity),
                    $"Fail: '{sourceEntity}' source is not displayed on 'Pick Chart Source' dialog of chartSourcePickerEditor.");
                pickEntityDialog.TreeView.Click(sourceEntity);
                pickEntityDialog.ClickOnPickButton();
                pickEntityDialog.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(),
                    "Fail: 'Pick Chart Source' dialog does not get closed when clicked on its 'Pick' button.");

                // Validate whether source is set as selected on end
                sourcePicker = designer.RightSideBar.Properties.GetEditorByDataLabel<ChartSourcePickerEditor>("Source");
                // The editor is looked up again after the dialog closes, and the failure message
                // reads SelectedEntity to report what was actually selected.
                FrameworkUnitTestAssertion.Assert(sourcePicker.MatchSelectedEntityWithWait(sourceEntity),
                    $"Fail: Not getting expected source as selected on chartSourcePickerEditor, expected selected source as '{sourceEntity}' but getting '{sourcePicker.SelectedEntity}'.");

                // Verify the 'Preview' dialog of partial page
                designer.Header.Preview();

                // The preview dialog is wrapped after the header's Preview action, and the chart
                // part is found by its element id inside that dialog.
                PreviewDialog previewDialog = new PreviewDialog(designer);
                // Verify whether 'AreasChartPart' control gets loaded
                AreasChartPart areasChartPart = previewDialog.GetComponentByID<AreasChartPart>("4048b276-01fa-4a4c-9e35-7ec281c26d3a");
                FrameworkUnitTestAssertion.Assert(areasChartPart.IsLoaded,
                    "Fail: AreasChartPart control is not loaded on the 'Preview' dialog.");

                // Close the 'Preview' dialog
                previewDialog.Close();

                // The dialog must be closed before the designer header's Close is used, so the
                // save dialog that follows is the only one open.
                FrameworkUnitTestAssertion.Assert(previewDialog.IsDialogClosed(),
                    "Fail: 'Preview' dialog does not get closed.");

                designer.Header.Close();
                // Saving through this dialog and waiting on the header's saving state keeps the
                // home page from being read before the save completes.
                SaveDialog saveDialog = new SaveDialog(designer);
                saveDialog.Save();
                designer.Header.WaitForSaving();

                HomePage home = new HomePage(driver);

                // Verify source via report viewer
                ReportViewerPart areasChartPageReport = home.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                
                // The report viewer is switched to Grid mode first because the row checks and the
                // row action below go through its GridView.
                areasChartPageReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(areasChartPageReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                // The test ends by running the row's Edit Page action on the listed page, with no
                // assertion after that action and no checkpoint revert.
                FrameworkUnitTestAssertion.Assert(areasChartPageReport.ReportViewer.GridView.IsRowPresent("BasicTestPage"),
                    "Fail: 'BasicTestPage' entity is not present on the 'Areas Chart' designer folder.");
                // Open edit page for BasicTestPage
                areasChartPageReport.ReportViewer.GridView.ExecuteActionForRow("BasicTestPage", "Edit Page");
            });
        }
    }
}
