/*
 * Registers the studio's style and script bundles with ASP.NET optimization. Register is the
 * single entry point and calls one private helper per designer or tool, each taking the same
 * BundleCollection. Each helper builds a StyleBundle and/or a ScriptBundle under its own virtual
 * path, adds files in the order they should be served, and adds the bundle to the collection. Most
 * bundles also get a FileBundleTransformVersioning transform before they are added. Several files,
 * such as designers.css, flowdesigner.css, rule.prompt.js, debugger.js and the unittests scripts,
 * appear in more than one bundle, so every bundle that lists them carries its own copy.
 */
using System.Web.Optimization;
using ZalvoVia.MVC.Host;

namespace ZalvoVia.Mvc.Host.Utilities
{
	internal static class StudioBundles
	{
		/// <summary>
		/// Takes the application's BundleCollection, normally once at startup, and fills it by
		/// running every helper below in turn. Each helper adds bundles under distinct virtual
		/// paths and none reads what another added, so the call order only sets the order in which
		/// bundles enter the collection. Views refer to bundles by these virtual paths, so renaming
		/// a path here also means updating every view that renders it.
		/// </summary>
		public static void Register(BundleCollection bundles)
		{
			BundleDesigners(bundles);
			BundleReportDesigner(bundles);
			BundleFormDesigner(bundles);
			BundleRuleDesigner(bundles);
			BundleFlowDesigner(bundles);
			BundleTextMergeDesigner(bundles);
			BundleMappingEditor(bundles);
			BundleDebugger(bundles);
			BundleMatrixRuleDesigner(bundles);
			BundleDBQueryTool(bundles);
		}

		/// <summary>
		/// Builds the shared designer bundles. Their scripts come from common, sidebar, flow, form
		/// and matrix-rule folders, plus html2canvas and a jstree extension.
		/// </summary>
		private static void BundleDesigners(BundleCollection bundles)
		{
			// No CssRewriteUrlTransform is added, so when optimizations are on, relative url()
			// references inside these CSS files resolve against this bundle path rather than
			// against each file's own folder.
			var designerStyleBundle = new StyleBundle("~/content/designers");
			designerStyleBundle.Include("~/styles/designers.css");
			designerStyleBundle.Include("~/content/jstree/jstree3-designer.css");
			// The transform is added only after every Include, but transforms run when the bundle
			// response is built, so this step does not depend on the order of the Include calls.
			designerStyleBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(designerStyleBundle);

			// When optimization is on, the explicitly included scripts are joined in Include
			// order. An earlier file's top-level code therefore runs before a later file's, and
			// reordering these lines changes that order.
			var designerResourceBundle = new ScriptBundle("~/bundles/designers");
			designerResourceBundle.Include("~/scripts/utils.js");
			designerResourceBundle.Include("~/scripts/designers/utils.js");
			designerResourceBundle.Include("~/scripts/designers/common/objecteditor.js");
			designerResourceBundle.Include("~/scripts/designers/common/remote.contextprovider.js");
			designerResourceBundle.Include("~/scripts/designers/designer.header.js");
			designerResourceBundle.Include("~/scripts/designers/sidebar.js");
			designerResourceBundle.Include("~/scripts/designers/sidebar.host.js");
			designerResourceBundle.Include("~/scripts/designers/sidebar.info.js");
			designerResourceBundle.Include("~/scripts/designers/sidebar.panels.js");
			designerResourceBundle.Include("~/scripts/designers/common/mappingcontext.js");
			designerResourceBundle.Include("~/scripts/jstree/jstree-redrawevent.js");
			designerResourceBundle.Include("~/scripts/designers/common/graphics.js");
			designerResourceBundle.Include("~/scripts/designers/flowdesigner/fd.editors.js");
			designerResourceBundle.Include("~/scripts/designers/formdesigner/formdatapickereditor.js");
			designerResourceBundle.Include("~/scripts/html2canvas/html2canvas.js");
            designerResourceBundle.Include("~/scripts/designers/matrixrule/mrd.inlineediting.js");
			designerResourceBundle.Include("~/scripts/designers/common/validation.js");
            designerResourceBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(designerResourceBundle);
		}

		/// <summary>
		/// Report designer assets: a single stylesheet and the rd.* scripts, with reportdesigner.js
		/// listed first.
		/// </summary>
		private static void BundleReportDesigner(BundleCollection bundles)
		{
			var reportStyleBundle = new StyleBundle("~/content/reportdesigner");
			reportStyleBundle.Include("~/styles/rd_styles.css");
			reportStyleBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(reportStyleBundle);

			var reportResourceBundle = new ScriptBundle("~/bundles/reportdesigner");
			reportResourceBundle.Include("~/scripts/designers/reportdesigner/reportdesigner.js");
			reportResourceBundle.Include("~/scripts/designers/reportdesigner/rd.toolbox.js");
			reportResourceBundle.Include("~/scripts/designers/reportdesigner/rd.gridview.js");
			reportResourceBundle.Include("~/scripts/designers/reportdesigner/rd.tilesview.js");
			reportResourceBundle.Include("~/scripts/designers/reportdesigner/rd.views.js");
			reportResourceBundle.Include("~/scripts/designers/reportdesigner/rd.objecteditor.js");
			reportResourceBundle.Include("~/scripts/designers/reportdesigner/rd.mtx_config.js");
			reportResourceBundle.Include("~/scripts/designers/reportdesigner/rd.table_layout.js");
			reportResourceBundle.Include("~/scripts/designers/reportdesigner/rd.merge_loaders.js");
			reportResourceBundle.Include("~/scripts/designers/reportdesigner/rd.mergeview.js");
			reportResourceBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(reportResourceBundle);
		}

		/// <summary>
		/// Form designer assets. formdesigner.js is the last script added, after every form.*
		/// helper script.
		/// </summary>
		private static void BundleFormDesigner(BundleCollection bundles)
		{
			var formStyleBundle = new StyleBundle("~/styles/formdesigner");
			// flowdesigner.css goes into this form bundle as well as the flow designer's own style
			// bundle, so a page that renders both loads the stylesheet twice.
			formStyleBundle.Include("~/styles/flowdesigner.css");
			formStyleBundle.Include("~/styles/formdesigner.css");
			formStyleBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(formStyleBundle);

			var formResourceBundle = new ScriptBundle("~/bundles/formdesigner");
			formResourceBundle.Include("~/scripts/designers/formdesigner/form.interaction.js");
			formResourceBundle.Include("~/scripts/designers/formdesigner/form.providers.js");
			formResourceBundle.Include("~/scripts/designers/formdesigner/form.adorners.js");
			formResourceBundle.Include("~/scripts/designers/formdesigner/form.toolbox.js");
			formResourceBundle.Include("~/scripts/designers/formdesigner/form.treeloaders.js");
			formResourceBundle.Include("~/scripts/designers/formdesigner/form.editors.js");
			formResourceBundle.Include("~/scripts/designers/formdesigner/form.quickadd.js");
			formResourceBundle.Include("~/scripts/designers/formdesigner/form.custompanels.js");
			formResourceBundle.Include("~/scripts/designers/formdesigner/form.utils.js");
			formResourceBundle.Include("~/scripts/designers/formdesigner/form.input.js");
			formResourceBundle.Include("~/scripts/designers/formdesigner/form.data.js");
			formResourceBundle.Include("~/scripts/designers/formdesigner/formdesigner.js");
            formResourceBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(formResourceBundle);
		}

		/// <summary>
		/// The rule designer is split into one style bundle and two script bundles. The
		/// base-ruledesigner bundle holds containers, models, builder items and token editors. The
		/// ruledesigner bundle holds the editor UI, debugging, truth-table scripts and unit tests.
		/// </summary>
		private static void BundleRuleDesigner(BundleCollection bundles)
		{
			var ruleStyleBundle = new StyleBundle("~/styles/ruledesigner");

			ruleStyleBundle.Include("~/styles/ruledesigner.css");
			ruleStyleBundle.Include("~/styles/truthtable.css");
            ruleStyleBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(ruleStyleBundle);

			// observer.js is the first script in this bundle, ahead of the containers and models.
			var baseRuleScriptBundle = new ScriptBundle("~/bundles/base-ruledesigner");

			baseRuleScriptBundle.Include("~/scripts/designers/common/observer.js");

			// Containers
			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/containers/rule.textblock.js");
			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/containers/rule.actionoutputitem.js");
			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/containers/rule.actionlist.js");
			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/containers/rule.outputdatalist.js");
			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/containers/rule.outcomecontainer.js");
			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/containers/rule.bracketscontainer.js");

			// Models
			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/models/rule.actionsmodel.js");
			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/models/rule.actionmodel.js");

			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.builderitemtext.js");
			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.builderitems.js");
			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.tokeneditors.js");
			baseRuleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.outcomecontextbuilder.js");
			baseRuleScriptBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(baseRuleScriptBundle);

			// This bundle includes its own sidebar.js from the common folder, separate from
			// designers/sidebar.js in the shared designers bundle.
			var ruleScriptBundle = new ScriptBundle("~/bundles/ruledesigner");

			ruleScriptBundle.Include("~/scripts/designers/common/sidebar.js");
			ruleScriptBundle.Include("~/scripts/designers/common/contexteditor.js");
			// debugger.js is also part of the ~/bundles/debugger bundle, so a page that renders
			// both bundles gets the file twice.
			ruleScriptBundle.Include("~/scripts/designers/debugger/debugger.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.steptokens.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.mappinginline.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/models/rule.models.js");

			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.prompt.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/command.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.utils.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.debug.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.panels.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.ui.js");

			// ruledesigner.js and rule.layer.js are added after the prompt, command, utils, debug,
			// panels and UI scripts, and before the truth-table scripts.
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/ruledesigner.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/rule.layer.js");

			// Truth Table
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/truthtable/tt.container.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/truthtable/tt.cells.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/truthtable/tt.grid.js");
			ruleScriptBundle.Include("~/scripts/designers/ruledesigner/truthtable/tt.models.js");

			// The wildcard picks up every .js file in the unittests folder at registration time.
			// The order among those files is set by the bundle's orderer, not by any listing here.
			// The same pattern is repeated in the flow designer and debugger script bundles.
			ruleScriptBundle.Include("~/scripts/designers/unittests/*.js");

			ruleScriptBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(ruleScriptBundle);
		}

		/// <summary>
		/// Flow designer assets: a stylesheet plus a base script bundle and a main script bundle,
		/// so views can render the base bundle on its own.
		/// </summary>
		private static void BundleFlowDesigner(BundleCollection bundles)
		{
			var flowStyleBundle = new StyleBundle("~/Content/flowdesigner");
			flowStyleBundle.Include("~/styles/flowdesigner.css");
			// No versioning transform is added to this style bundle, unlike the two flow script
			// bundles below.
			bundles.Add(flowStyleBundle);

			var baseFlowScriptBundle = new ScriptBundle("~/bundles/flowdesignerbase");
			baseFlowScriptBundle.Include("~/scripts/designers/flowdesigner/fd.diagram.js");
			baseFlowScriptBundle.Include("~/scripts/designers/flowdesigner/fd.templates.js");
			baseFlowScriptBundle.Include("~/scripts/designers/flowdesigner/fd.toolbox.js");
			baseFlowScriptBundle.Include("~/scripts/designers/flowdesigner/fd.explorer.js");
			baseFlowScriptBundle.Include("~/scripts/designers/flowdesigner/fd.utils.js");
			baseFlowScriptBundle.Include("~/scripts/designers/flowdesigner/fd.step.js");
            baseFlowScriptBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(baseFlowScriptBundle);

			// flowdesigner.js is followed by the customdnd jstree extension and then the unit-test
			// scripts.
			var flowScriptBundle = new ScriptBundle("~/bundles/flowdesigner");

			flowScriptBundle.Include("~/scripts/designers/flowdesigner/fd.link.js");
			flowScriptBundle.Include("~/scripts/designers/flowdesigner/fd.quickadd.js");
			flowScriptBundle.Include("~/scripts/designers/flowdesigner/fd.annotations.js");
			flowScriptBundle.Include("~/scripts/designers/flowdesigner/flowdesigner.js");
			flowScriptBundle.Include("~/scripts/designers/flowdesigner/jquery.jstree.customdnd.js");

			flowScriptBundle.Include("~/scripts/designers/unittests/*.js");
            flowScriptBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(flowScriptBundle);
		}

		/// <summary>
		/// Matrix rule designer assets. The inline-editing script for this designer lives in the
		/// shared designers bundle instead of here.
		/// </summary>
		private static void BundleMatrixRuleDesigner(BundleCollection bundles)
		{
			var matrixStyleBundle = new StyleBundle("~/Content/matrixruledesigner");
			matrixStyleBundle.Include("~/styles/matrixruledesigner.css");
            matrixStyleBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(matrixStyleBundle);

			var matrixScriptBundle = new ScriptBundle("~/bundles/matrixruledesigner");

			// rule.prompt.js is taken from the rule designer folder, so this bundle and
			// ~/bundles/ruledesigner each carry a copy of it.
			matrixScriptBundle.Include("~/scripts/designers/ruledesigner/rule.prompt.js");
			matrixScriptBundle.Include("~/scripts/designers/matrixrule/mrd.toolbox.js");
			matrixScriptBundle.Include("~/scripts/designers/matrixrule/mrd.model.js");
			matrixScriptBundle.Include("~/scripts/designers/matrixrule/mrd.view.js");
			matrixScriptBundle.Include("~/scripts/designers/matrixrule/matrixruledesigner.js");

            matrixScriptBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(matrixScriptBundle);
		}

		/// <summary>
		/// Debugger style and script bundles. The style bundle repeats designers.css and
		/// ruledesigner.css from the designer bundles and adds jstree and unit-test styles.
		/// </summary>
		private static void BundleDebugger(BundleCollection bundles)
		{
			var debuggerStyleBundle = new StyleBundle("~/content/debugger");
			debuggerStyleBundle.Include("~/styles/debugger.css");
			debuggerStyleBundle.Include("~/styles/designers.css");
			debuggerStyleBundle.Include("~/styles/ruledesigner.css");
			debuggerStyleBundle.Include("~/content/jstree-debugger.css");
			debuggerStyleBundle.Include("~/styles/unittests.css");
			debuggerStyleBundle.Include("~/content/jstree/jstree3-debugger.css");
			debuggerStyleBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(debuggerStyleBundle);

			var debuggerResourceBundle = new ScriptBundle("~/bundles/debugger");
			debuggerResourceBundle.Include("~/scripts/designers/debugger/dbg.tabs.js");
			debuggerResourceBundle.Include("~/scripts/designers/debugger/dbg.flow.js");
			debuggerResourceBundle.Include("~/scripts/designers/debugger/dbg.rule.js");
			debuggerResourceBundle.Include("~/scripts/designers/debugger/dbg.page.js");
			// debugger.js comes after the dbg.* scripts, and then come the unit tests and the
			// jQuery UI dialogextend plugin.
			debuggerResourceBundle.Include("~/scripts/designers/debugger/debugger.js");
			debuggerResourceBundle.Include("~/scripts/designers/unittests/*.js");
			debuggerResourceBundle.Include("~/scripts/jQuery.UI/jquery.dialogextend.min.js");
			debuggerResourceBundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(debuggerResourceBundle);
		}

		/// <summary>
		/// Text merge designer assets: one stylesheet and one script bundle.
		/// </summary>
		private static void BundleTextMergeDesigner(BundleCollection bundles)
		{
			var stylebundle = new StyleBundle("~/Content/textmergedesigner");
			stylebundle.Include("~/styles/merge_styles.css");
			stylebundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(stylebundle);

			var scriptbundle = new ScriptBundle("~/bundles/textmergedesigner");
			scriptbundle.Include("~/Scripts/Designers/textmergeDesigner/TextMergeDesigner.js");
			// Two TextPreviewHost.js files from different folders are both included, and they are
			// joined in this order: the one under Designers first, then the top-level one.
			scriptbundle.Include("~/Scripts/Designers/TextMergePreview/TextPreviewHost.js");
			scriptbundle.Include("~/Scripts/TextMergePreview/TextPreviewHost.js");
			scriptbundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(scriptbundle);
		}

		/// <summary>
		/// Mapping editor assets. The style bundle's path is under ~/styles but its only file is
		/// under ~/content, and no versioning transform is added to it. The script bundle does get
		/// one.
		/// </summary>
		private static void BundleMappingEditor(BundleCollection bundles)
		{
			var stylebundle = new StyleBundle("~/styles/mappingeditor");
			stylebundle.Include("~/content/jstree-classic.css");
			bundles.Add(stylebundle);

			var scriptbundle = new ScriptBundle("~/bundles/mappingeditor");
			scriptbundle.Include("~/scripts/designers/common/mappingeditor.js");
			scriptbundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(scriptbundle);
		}

		/// <summary>
		/// DB query tool scripts only, with no style bundle. canvastable.js and the cheetahGrid
		/// library are listed before the dbquery folder's wildcard, so those two files are
		/// requested first.
		/// </summary>
		private static void BundleDBQueryTool(BundleCollection bundles)
		{
			var scriptbundle = new ScriptBundle("~/bundles/dbquery");
			scriptbundle.Include("~/scripts/common/canvastable.js");
			scriptbundle.Include("~/scripts/external/cheetahGrid.es5.min.js");
			scriptbundle.Include("~/scripts/dbquery/*.js");
			scriptbundle.Transforms.Add(new FileBundleTransformVersioning());
			bundles.Add(scriptbundle);
		}
	}
}
