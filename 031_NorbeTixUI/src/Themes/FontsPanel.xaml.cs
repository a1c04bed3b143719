/*
 * Shows the theme's fonts as a tree grouped by font type and edits the font that is picked.
 * SetEditorContext stores the context and builds the full tree. Typing in the filter box rebuilds
 * the tree from the fonts whose names start with the typed text. After each rebuild the selection
 * handler runs, and it decides whether the font editor is shown and loaded with the font whose
 * name matches the node label. SetEditorContext must run before any filtering, since the tree is
 * built from EditorContext.ThemeFonts.
 */
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TorveNor.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Themes
{
    #region Xaml

    #region FontsPanel_cs

    public partial class FontsPanel : UserControl
    {
        #region Init - FontsPanel

        public FontsPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods - SetEditorContext

        public void SetEditorContext(ThemeEditorContext editorContext)
        {
            EditorContext = editorContext;

            // An empty filter lets every font through, so the first tree lists all fonts.
            ThemeNodeModel fontsTreeRoot = GetFontsTreeRoot(string.Empty);
            FillTree(fontsTree, fontsTreeRoot, OnFontTreeSelectedNodeChanged);
        }

        #endregion

        #region Events - TreeSelectedNodeChanged

        private void OnFontTreeSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            // Only font leaves open the editor; category nodes, the root, or args with no node
            // model collapse it, because the is test is false for null.
            if (args.NodeModel is FontTreeNodeModel)
            {
                fontEditor.Visibility = Visibility.Visible;
                FillFontProperties((FontTreeNodeModel)args.NodeModel);
            }
            else
            {
                fontEditor.Visibility = Visibility.Collapsed;
            }
        }

        #endregion;

        #region Events - OnFontFilterTextBoxChanged

        private void OnFontFilterTextBoxChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Each keystroke rebuilds the whole tree, and an empty box brings back the unfiltered
            // list.
            if (textBox != null)
                FillTreeFonts(textBox.Text);
        }

        #endregion

        #region Methods - FillTree

        private void FillTree(SilverTree tree, ThemeNodeModel nodeModel, Action<object, SilverTreeNodeEventArgs> selectAction)
        {
            tree.RootModelNode = nodeModel;
            tree.ExpandAll();

            // Calling the handler with new args makes the editor state follow the new tree instead
            // of a node from the old one; the editor is collapsed unless those args carry a font
            // leaf.
            if (selectAction != null)
                selectAction(tree, new SilverTreeNodeEventArgs());
        }

        private void FillFontProperties(FontTreeNodeModel nodeModel)
        {
            // The font is cleared first so that a null node leaves the editor empty rather than
            // showing the previous font; the context is set before the font so the editor already
            // has it when the font arrives.
            fontEditor.ThemeFont = null;

            if (nodeModel == null)
                return;

            fontEditor.EditorContext = EditorContext;
            fontEditor.ThemeFont = EditorContext.GetThemeFont(nodeModel.Label);
        }

        private void FillTreeFonts()
        {
            FillTreeFonts(string.Empty);
        }

        private void FillTreeFonts(string filter)
        {
            fontsTree.RootModelNode = GetFontsTreeRoot(filter);
            fontsTree.ExpandAll();
            OnFontTreeSelectedNodeChanged(fontsTree, new SilverTreeNodeEventArgs());
        }

        private ThemeNodeModel GetFontsTreeRoot(string filter)
        {
            ThemeNodeModel root = new ThemeNodeModel("Root");

            // The match is a case-insensitive prefix: filter "ar" keeps "Arial" but drops "Segoe
            // UI". Fonts are then grouped by runtime type, so a type with no matches gives no
            // category.
            var fonts = EditorContext.ThemeFonts
                .Where(themeFont => string.IsNullOrEmpty(filter) || themeFont.Name.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase))
                .GroupBy(themeFont => themeFont.GetType());

            foreach (var fontTypeGroup in fonts)
            {
                // ThemeLabel instances go under "Labels" and any other type is labelled "Fonts",
                // so two other font types would give two "Fonts" categories.
                string groupLabel = fontTypeGroup.Key == typeof(ThemeLabel) ? "Labels" : "Fonts";
                CategoryTreeNodeModel node = new CategoryTreeNodeModel(groupLabel);

                foreach (var themeFont in fontTypeGroup)
                {
                    node.AddChildren(new FontTreeNodeModel(themeFont.Name, groupLabel));
                }

                root.AddChildren(node);
            }

            return root;
        }

        #endregion
    }

    #endregion

    #endregion
}
