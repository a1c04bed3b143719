/*
 * Registers the site's client-side asset bundles with ASP.NET Web Optimization by building named
 * StyleBundle and ScriptBundle objects and adding them to the collection passed in. Register is
 * the single entry point; it calls StudioBundles.Register first and then a private helper for each
 * group of pages (Metronic styling, layout containers, form controls, Jasmine tests, workflow
 * catalog and case editor). Every helper follows the same pattern: create a bundle under a virtual
 * URL, list its files in load order, usually attach a FileBundleTransformVersioning transform,
 * then add it. The Jasmine helper is the only one that checks the disk first, so its bundles exist
 * only when the test folders are deployed.
 */
using System.IO;
using System.Web;
using System.Web.Optimization;
using ZalvoVia.MVC.Host;

namespace ZalvoVia.Mvc.Host.Utilities
{
    /// <summary>
    /// Static registry with no state of its own; everything it builds is kept by the
    /// BundleCollection argument.
    /// </summary>
    public static class BundlesRegistry
    {
        /// <summary>
        /// Expected to run once at startup with the application's bundle table. The Jasmine helper
        /// reads HttpContext.Current, so a context must exist during this call or that step throws
        /// a NullReferenceException.
        /// </summary>
        public static void Register(BundleCollection bundles)
        {
            // Bundles from StudioBundles are registered before any defined here, so they are
            // already in the collection when the helpers below add theirs.
            StudioBundles.Register(bundles);
            // The helpers after this line are independent of each other; each adds its own bundles
            // under distinct virtual paths, so their relative order only changes the order of
            // entries in the collection.
            RegisterMetronicBundles(bundles);
            RegisterLayoutContainersBundle(bundles);
            RegisterFormControlsBundles(bundles);
            // Adds bundles only when the Jasmine and spec folders are on disk, so pages that
            // reference the test bundles must tolerate their absence in deployments without tests.
            RegisterJasmineBundles(bundles);
            RegisterWorkflowCatalogBundle(bundles);
            CaseEditorBundle(bundles);
        }

        /// <summary>
        /// Builds one style bundle and one script bundle; both receive the same versioning
        /// transform as most bundles in this class.
        /// </summary>
        private static void RegisterMetronicBundles(BundleCollection bundles)
        {
            // The virtual path is the URL views use to render this bundle, so renaming it means
            // updating every page that references it.
            var metronicStyles = new StyleBundle("~/Content/metronic/styles");
            metronicStyles.Include("~/Content/metronic/metronic-iso.css");
            metronicStyles.Include("~/Content/metronic/layout.css");
            // The same transform is attached to most bundles in this class; bundles without it,
            // such as the Jasmine ones, are rendered without it.
            metronicStyles.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(metronicStyles);

            // Registered under the bootstrap URL and holds only bootstrap.js; views ask for it by
            // that path, not by the variable name.
            var popperScript = new ScriptBundle("~/bundles/bootstrap");
            popperScript.Include("~/scripts/external/bootstrap/bootstrap.js");
            popperScript.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(popperScript);
        }

        /// <summary>
        /// Unlike the other helpers, this one consults the physical file system and attaches no
        /// versioning transform to either bundle it creates.
        /// </summary>
        private static void RegisterJasmineBundles(BundleCollection bundles) {
            // MapPath turns the app-relative path into a disk path so Directory.Exists can test
            // it; both paths are resolved before any bundle is created.
            string jasminePath = HttpContext.Current.Server.MapPath("~/scripts/external/jasmine");
            string specsPath = HttpContext.Current.Server.MapPath("~/scripts/specs");
            // Both folders must exist. If only one is present, neither the Jasmine bundle nor the
            // spec bundle is registered.
            if (Directory.Exists(jasminePath) && Directory.Exists(specsPath)) {
                // Order matters: jasmine.js defines the framework, the HTML reporter and boot.js
                // build on it, and the jQuery helpers follow, so the list keeps that sequence.
                ScriptBundle jasmineBundle = new ScriptBundle("~/bundles/jasmine");
                jasmineBundle.Include("~/scripts/external/jasmine/jasmine.js");
                jasmineBundle.Include("~/scripts/external/jasmine/jasmine-html.js");
                jasmineBundle.Include("~/scripts/external/jasmine/boot.js");
                jasmineBundle.Include("~/scripts/external/jasmine/jasmine-jquery.js");
                bundles.Add(jasmineBundle);

                // Holds the test specs themselves and is registered separately from the framework,
                // so a page can load the framework first and the specs after it.
                ScriptBundle specBundle = new ScriptBundle("~/bundles/specs");
                // The wildcard picks up every file ending in .spec.js directly in the specs
                // folder; files in subfolders are not matched by this pattern.
                specBundle.Include("~/scripts/specs/*.spec.js");
                // The containers subfolder is optional even when the specs folder exists, so it
                // gets its own existence check before its pattern is added.
                string specDir = HttpContext.Current.Server.MapPath("~/scripts/specs/containers");
                if (Directory.Exists(specDir)) {
                    specBundle.Include("~/scripts/specs/containers/*.spec.js");
                }
                // Added whether or not the containers pattern was included; with only the
                // top-level pattern it still carries the root-level specs.
                bundles.Add(specBundle);
            }
        }

        /// <summary>
        /// Collects the layout engine, the common widgets and the grid container into one script
        /// bundle that pages load as a unit.
        /// </summary>
        private static void RegisterLayoutContainersBundle(BundleCollection bundles)
        {
            // All of these files are concatenated into this one bundle, so a script placed later
            // in the list can use definitions from earlier ones but not the reverse.
            var scriptBundle = new ScriptBundle("~/bundles/layoutContainers");
            //layout
            scriptBundle.Include("~/scripts/layouts/layout.js");
            // The layout type and calculation scripts come before the container files that follow,
            // which keeps shared definitions loaded ahead of the scripts listed after them.
            scriptBundle.Include("~/scripts/layouts/Decisions.Containers.js");
            scriptBundle.Include("~/scripts/containers/layout/layout.types.js");
            scriptBundle.Include("~/scripts/containers/layout/layout.calculation.js");
            scriptBundle.Include("~/scripts/common/edges.js");
            scriptBundle.Include("~/scripts/common/stack.js");
            scriptBundle.Include("~/scripts/common/split.js");
            scriptBundle.Include("~/scripts/common/dptabs.js");
            scriptBundle.Include("~/scripts/common/card.js");
            scriptBundle.Include("~/scripts/common/responsivegrid.js");
            // The lay.* support scripts (server types, selectors, styling, utils, interfaces) and
            // component.js precede the concrete lay.* containers, so the container files come
            // after everything they are listed behind.
            scriptBundle.Include("~/scripts/containers/lay.servertypes.js");
            scriptBundle.Include("~/scripts/containers/lay.selectors.js");
            scriptBundle.Include("~/scripts/containers/lay.styling.js");
            scriptBundle.Include("~/scripts/containers/lay.utils.js");
            scriptBundle.Include("~/scripts/containers/lay.interfaces.js");
            scriptBundle.Include("~/scripts/containers/component.js");
            scriptBundle.Include("~/scripts/containers/lay.container.js");
            scriptBundle.Include("~/scripts/containers/lay.canvas.js");
            scriptBundle.Include("~/scripts/containers/lay.header.js");
            scriptBundle.Include("~/scripts/containers/lay.stack.js");
            scriptBundle.Include("~/scripts/containers/lay.split.js");
            scriptBundle.Include("~/scripts/containers/lay.scroll.js");
            scriptBundle.Include("~/scripts/containers/lay.tabs.js");
            scriptBundle.Include("~/scripts/containers/lay.datarepeater.js");
            scriptBundle.Include("~/scripts/containers/lay.userdefined.js");
            scriptBundle.Include("~/scripts/containers/lay.usercontrollistcontainer.js");
            scriptBundle.Include("~/scripts/containers/lay.responsive.js");
            scriptBundle.Include("~/scripts/containers/lay.flowonpagecontainer.js");
            //grid
            scriptBundle.Include("~/scripts/containers/grid/grid.cellprops.js");
            scriptBundle.Include("~/scripts/containers/grid/grid.utils.js");
            scriptBundle.Include("~/scripts/containers/grid/grid.dummyrow.js");
            scriptBundle.Include("~/scripts/containers/grid/grid.js");
            scriptBundle.Include("~/scripts/containers/grid/lay.grid.js");

            // Added after all includes; the transform applies to the bundle as a whole, not to
            // individual files.
            scriptBundle.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(scriptBundle);
        }

        /// <summary>
        /// Builds the single script bundle that the form renderer pages load; its long list is
        /// grouped by the block comments into helpers, base abstractions, concrete controls,
        /// containers and extras.
        /// </summary>
        private static void RegisterFormControlsBundles(BundleCollection bundles)
        {

            // One bundle holds every form control, so adding a new control means adding its file
            // here in a position after any script it depends on.
            var scriptBundle = new ScriptBundle("~/bundles/formsrenderer");
            /*Form Helper Utilities - must load first*/
            scriptBundle.Include("~/scripts/Decisions.FormHelper/validationengine/form.baseValidationProvider.js");
            // The validation providers are listed before form.validationengine.js, and the whole
            // helper group comes before any control, matching the load-first note above.
            scriptBundle.Include("~/scripts/Decisions.FormHelper/validationengine/form.controlValidationProvider.js");
            scriptBundle.Include("~/scripts/Decisions.FormHelper/validationengine/form.defaultValidationProvider.js");
            scriptBundle.Include("~/scripts/Decisions.FormHelper/validationengine/form.validationengine.js");
            scriptBundle.Include("~/scripts/Decisions.FormHelper/formRules.js");
            scriptBundle.Include("~/Scripts/FormControls/form.utils.js");
            // FormHost and the core form renderer scripts sit at the end of the helper group,
            // after validation and form rules, and before the control abstractions.
            scriptBundle.Include("~/Scripts/Decisions.Controls/Decisions.FormHost.js");
            scriptBundle.Include("~/Scripts/Decisions.FormHelper/renderer/form.js");
            scriptBundle.Include("~/Scripts/Decisions.FormHelper/renderer/form.suggestnextform.js");

            /* Form Renderer Top Tier Abstractions */
            scriptBundle.Include("~/Scripts/FormControls/form.componentbase.js");
            // These abstractions come right after form.componentbase.js and before every concrete
            // control, so they are loaded first within this bundle.
            scriptBundle.Include("~/Scripts/FormControls/form.datacontrol.js");
            scriptBundle.Include("~/Scripts/FormControls/form.contentcontrol.js");
            scriptBundle.Include("~/Scripts/FormControls/form.actioncontrol.js");
            /* Form Renderer, Silver Controls */
            scriptBundle.Include("~/Scripts/FormControls/form.silverbutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvertextbox.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverlabel.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverhyperlinkbutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverimagebutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverdropdownbutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverloopbackbutton.js");
            // The list-control base sits above the combo and list controls that appear after it;
            // moving it below them changes the load order for those controls.
            scriptBundle.Include("~/Scripts/FormControls/form.listcontrolbase.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercombo.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvereventbutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvereventhyperlink.js");
            // The open-URL base is placed directly before the three open-URL button variants,
            // which keeps it ahead of them in the concatenated output.
            scriptBundle.Include("~/Scripts/FormControls/form.openurlcontrolbase.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverbuttonopenurl.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverimagebuttonopenurl.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverhyperlinkbuttonopenurl.js");
            // Same pattern for previous buttons: the shared base file comes first, then the
            // button, image and hyperlink variants.
            scriptBundle.Include("~/Scripts/FormControls/form.silverpreviousbuttonbase.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverpreviousbutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverimagepreviousbutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverhyperlinkpreviousbutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercurrenttime.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercurrentuser.js");
            scriptBundle.Include("~/Scripts/FormControls/form.currentlogosilverimage.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverimage.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvertextarea.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverrichtextdisplay.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverpasswordbox.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverhtmldisplay.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercalendar.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercheckbox.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverdatepicker.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverdatetimepicker.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvernumberbox.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercurrencybox.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvernumberspinner.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverrichtextbox.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvertimepicker.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverradiobuttonlist.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverlist.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvermultiselectdropdown.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercheckboxlist.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverautocompletebox.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverlinklist.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silversortablechecklist.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverdynamicdatagrid.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverdynamicdatagridaddbutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverdynamicdatagridremovebutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverpropertygrid.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvertimerexit.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverslider.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silversubdataflowcontrols.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverformvalidationissues.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercontrolvalidationissues.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvertogglebutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvervideo.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverprogress.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverentityviewer.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverdocumentviewer.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercompacttag.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvertimeline.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverwizardpropertygrid.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercsveditor.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercaptureimagepanel.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverlatitudeandlongitude.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvertreeeditor.js");
            scriptBundle.Include("~/Scripts/FormControls/form.approvalchain.js");
            scriptBundle.Include("~/Scripts/FormControls/form.accountgrouplist.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silveradvancedmaskedtextbox.js");
            scriptBundle.Include("~/Scripts/FormControls/form.navigationtreeformcontrol.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverformsteps.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverimagegallery.js");
            // The start-flow base precedes the start-flow button, just as the close-button base
            // below precedes its variants.
            scriptBundle.Include("~/Scripts/FormControls/form.basestartflowbutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverstartflowbutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvertextblock.js");
            // The close-button base is kept above the hyperlink, image and close-form variants
            // listed after it.
            scriptBundle.Include("~/Scripts/FormControls/form.baseclosebutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverhyperlinkclosebutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverimageclosebutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverrichlabel.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvercloseformbutton.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverfileupload.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverfileuploadarea.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvermultifileupload.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvermultifileuploadarea.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverfiledownload.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silvermultifiledownload.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverhorizontalfoldertimeline.js");
            scriptBundle.Include("~/Scripts/FormControls/form.datarepeaterbuttons.js");
            /* Form Renderer, Bootstrap Controls */
            scriptBundle.Include("~/Scripts/Decisions.FormHelper/renderer/form.userdefined.js");
            // These renderer scripts come after every FormControls control, so they load after all
            // of them within the bundle.
            scriptBundle.Include("~/Scripts/Decisions.FormHelper/renderer/datarepeater.js");
            scriptBundle.Include("~/Scripts/Decisions.FormHelper/renderer/form.usercontrollistcontainer.js");
            /* Form Renderer, Containers */
            scriptBundle.Include("~/Scripts/FormControls/containers/form.containercontrol.js");
            scriptBundle.Include("~/Scripts/FormControls/containers/form.containers.js");
            /* Form Renderer, Misc */
            scriptBundle.Include("~/scripts/external/signature-pad/signature_pad.js");
            // signature_pad.js from the external folder is placed immediately before
            // form.signaturepad.js, which keeps the library ahead of the control listed under it.
            scriptBundle.Include("~/Scripts/FormControls/form.signaturepad.js");
            scriptBundle.Include("~/Scripts/FormControls/jsFormComponent.js");
            scriptBundle.Include("~/Scripts/FormControls/form.silverimagepicker.js");


            // Attached once after the full list; the transform covers the entire forms renderer
            // bundle.
            scriptBundle.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(scriptBundle);
        }

        /// <summary>
        /// Builds the workflow catalog bundle, which combines a promise library, the catalog
        /// scripts and the service catalog script.
        /// </summary>
        private static void RegisterWorkflowCatalogBundle(BundleCollection bundles)
        {

            // Pages that show the workflow catalog request this URL; everything they need is in
            // this one bundle.
            var scriptBundle = new ScriptBundle("~/bundles/workflowCatalog");
            // The es6-promise file is listed first so it is loaded before any catalog script in
            // the bundle.
            scriptBundle.Include("~/Scripts/external/es6-promise/2.3.0/es6-promise.min.js");
            // The grid, item style, item and panel scripts precede workflowcatalog.js, with
            // Decisions.ServiceCatalog.js added last.
            scriptBundle.Include("~/Scripts/workflowcatalog/cataloggrid.js");
            scriptBundle.Include("~/Scripts/workflowcatalog/catalogitemcss.js");
            scriptBundle.Include("~/Scripts/workflowcatalog/catalogitem.js");
            scriptBundle.Include("~/Scripts/workflowcatalog/catalogpanel.js");
            scriptBundle.Include("~/Scripts/workflowcatalog/workflowcatalog.js");
            scriptBundle.Include("~/Scripts/Decisions.ServiceCatalog.js");

            scriptBundle.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(scriptBundle);
        }
        
        /// <summary>
        /// Splits case scripts into four bundles (base editor, common, editor and runtime) so a
        /// page can load only the groups it needs; each bundle gets the versioning transform.
        /// </summary>
        private static void CaseEditorBundle(BundleCollection bundles)
        {
            // Holds the state styling and base layout scripts for the case editor as a separate
            // bundle from the main editor code.
            var baseCaseScriptBundle = new ScriptBundle("~/bundles/base-case-editor");
            baseCaseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.statecss.js");
            baseCaseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.baselayout.js");
            baseCaseScriptBundle.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(baseCaseScriptBundle);
            
            // Models and state live in a separate common bundle, so both the editor and the
            // runtime pages can load them without duplicating the files.
            var commonCaseScriptBundle = new ScriptBundle("~/bundles/common-case");
            commonCaseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.models.js");
            commonCaseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.state.js");
            commonCaseScriptBundle.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(commonCaseScriptBundle);
            
            // The main editor bundle lists utilities first, then the step, menu and state scripts,
            // then the page part and data structure files.
            var caseScriptBundle = new ScriptBundle("~/bundles/case-editor");
            caseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.utils.js");
            caseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.steplist.js");
            caseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.otherflows.js");
            caseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.addbutton.js");
            caseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.step.js");
            caseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.menuactions.js");
            caseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.statelist.js");
            caseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.statesteps.js");
            caseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.pagepart.js");
            caseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.addactionmenu.js");
            caseScriptBundle.Include("~/Scripts/pageparts/case-editor/case.datastructure.js");
            // Pulls in a data structure designer script from outside the case-editor folder, so
            // changes to that designer also affect this bundle.
            caseScriptBundle.Include("~/Scripts/designers/datastructure/DataStructureEditor.js");
            caseScriptBundle.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(caseScriptBundle);
            
            // The runtime case bundle contains only runtime state, page part and state list
            // scripts; none of the editor files are included here.
            var runtimeCaseScriptBundle = new ScriptBundle("~/bundles/runtime-case");
            runtimeCaseScriptBundle.Include("~/Scripts/pageparts/runtime-case/runtimecase.state.js");
            runtimeCaseScriptBundle.Include("~/Scripts/pageparts/runtime-case/runtimecase.pagepart.js");
            runtimeCaseScriptBundle.Include("~/Scripts/pageparts/runtime-case/runtimecase.statelist.js");
            runtimeCaseScriptBundle.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(runtimeCaseScriptBundle);
        }
    }
}
