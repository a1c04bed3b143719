/*
 * Edits the images and colors of a theme through a fixed tree of named slots. SetEditorContext
 * builds the tree, whose leaf labels are the names passed to EditorContext.GetThemeImage and
 * UpdateThemeImage, and then loads the document names of existing images on a worker thread. The
 * selection handler switches the side panel between a document-name view with an image button and
 * a color swatch with a color button. Picking a file uploads it as a hidden document, or updates
 * the existing one, off the UI thread, and stores the document id on the slot. Picking a color
 * stores the color string itself as the slot id.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Dialogs;
using TorveNor.ServiceLayer.Services.Document;
using System.IO;
using System.Collections.Generic;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor;
using TorveNor.Data.DataTypes;
using NorbeTix.UI.Utilities;
using TorveNor.SL;

namespace NorbeTix.UI.Themes
{

    public partial class ImagesPanel : UserControl
    {
        #region Constants

        /// <summary>
        /// Folder id given to every document this panel creates.
        /// </summary>
        private const string THEMES_SYSTEM_FOLDER = "THEMES_SYSTEM_FOLDER";
        /// <summary>
        /// The label strings below are shown in the tree and are also the names passed to
        /// GetThemeImage and UpdateThemeImage, so renaming one changes which stored image a slot
        /// reads and writes.
        /// </summary>
        private const string COMMON = "Common";
        private const string LOGIN_PAGE = "Login_Page";
        private const string REGISTER_PAGE = "Register Page";
        private const string MISC = "Misc";
        private const string BACKGROUND_IMAGE = "Background Image";
        private const string BACKGROUND_COLOR = "Background Color";
        private const string TOP_LEFT_BOX_IMAGE = "Top Left Box Image";
        private const string TOP_RIGHT_BOX_IMAGE = "Top Right Box Image";
        private const string MIDDLE_LEFT_BOX_IMAGE = "Middle Left Box Image";
        private const string MIDDLE_BOX_IMAGE = "Middle Box Image";
        private const string MIDDLE_RIGHT_BOX_IMAGE = "Middle Right Box Image";
        private const string BOTTOM_LEFT_BOX_IMAGE = "Bottom Left Box Image";
        private const string BOTTOM_RIGHT_BOX_IMAGE = "Bottom Right Box Image";
        private const string TEXTBOX_LEFT_IMAGE = "Textbox Left Image";
        private const string TEXTBOX_RIGHT_IMAGE = "Textbox Right Image";
        private const string SUBMIT_BUTTON_IMAGE = "Submit Button Image";
        private const string TOP_LEFT_INSIDE_BOX_IMAGE = "Top Left Inside Box Image";
        private const string TOP_MIDDLE_INSIDE_BOX_IMAGE = "Top Middle Inside Box Image";
        private const string TOP_RIGHT_INSIDE_BOX_IMAGE = "Top Right Inside Box Image";
        private const string MIDDLE_LEFT_INSIDE_BOX_IMAGE = "Middle Left Inside Box Image";
        private const string MIDDLE_INSIDE_BOX_COLOR = "Middle Inside Box Color";
        private const string MIDDLE_RIGHT_INSIDE_BOX_IMAGE = "Middle Right Inside Box Image";
        private const string BOTTOM_LEFT_INSIDE_BOX_IMAGE = "Bottom Left Inside Box Image";
        private const string BOTTOM_MIDDLE_INSIDE_BOX_IMAGE = "Bottom Middle Inside Box Image";
        private const string BOTTOM_RIGHT_INSIDE_BOX_IMAGE = "Bottom Right Inside Box Image";
        private const string REGISTER_BUTTON_IMAGE = "Register Button Image";
        private const string COLLAPSED_IMAGE = "Collapsed Image";
        private const string EXPANDED_IMAGE = "Expanded Image";
        private const string LOGIN_BOX_IMAGE = "Login Box Image";
        private const string TEXTBOX_IMAGE = "Textbox Image";
        private const string LOGIN_BUTTON_IMAGE = "Login Button Image";
        private const string MIDDLE_BOX_COLOR = "Middle Box Color";
        private const string BACKGROUND_START_COLOR = "Background Start Color";
        private const string BACKGROUND_STOP_COLOR = "Background Stop Color";
        private const string PAGE_BACKGROUND_START_COLOR = "Page Background Start Color";
        private const string PAGE_BACKGROUND_STOP_COLOR = "Page Background Stop Color";
        private const string LOADER_BACKGROUND_START_COLOR = "Loader Background Start Color";
        private const string LOADER_BACKGROUND_STOP_COLOR = "Loader Background Stop Color";
        private const string LOADER_BORDER_START_COLOR = "Loader Border Start Color";
        private const string LOADER_BORDER_STOP_COLOR = "Loader Border Stop Color";

        #endregion

        /// <summary>
        /// Label of the currently selected node, or empty when the selection is not a
        /// ThemeNodeModel; it is read again when the color dialog closes.
        /// </summary>
        private string selectedNode;

        /// <summary>
        /// Maps an image name to the name of its stored document. It is filled on a worker thread
        /// in SetEditorContext and read by the selection handler to show the current document name.
        /// </summary>
        public Dictionary<string, string> documentDictionary = new Dictionary<string, string>();
        private DocumentService documentServiceClient = DocumentService.Instance;

        #region ThemeData

        public string ThemeName { get; set; }

        #endregion

        #region Constructors - Messaging

        public ImagesPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods - SetEditorContext

        public void SetEditorContext(ThemeEditorContext editorContext, string themeName)
        {
            EditorContext = editorContext;
            ThemeName = themeName;

            // Create the tree

            ThemeNodeModel root = new ThemeNodeModel("Root");

            // Category nodes: their labels are matched in the selection handler to hide the
            // editing controls.
            ThemeNodeModel common = new ThemeNodeModel(COMMON);
            common.AddChildren(BACKGROUND_IMAGE);
            common.AddChildren(BACKGROUND_COLOR);
            common.AddChildren(TOP_LEFT_BOX_IMAGE);
            common.AddChildren(TOP_RIGHT_BOX_IMAGE);
            common.AddChildren(MIDDLE_LEFT_BOX_IMAGE);
            common.AddChildren(MIDDLE_BOX_IMAGE);
            common.AddChildren(MIDDLE_BOX_COLOR);
            common.AddChildren(MIDDLE_RIGHT_BOX_IMAGE);
            common.AddChildren(BOTTOM_LEFT_BOX_IMAGE);
            common.AddChildren(BOTTOM_RIGHT_BOX_IMAGE);
            common.AddChildren(TEXTBOX_LEFT_IMAGE);
            common.AddChildren(TEXTBOX_RIGHT_IMAGE);
            common.AddChildren(SUBMIT_BUTTON_IMAGE);
            common.AddChildren(COLLAPSED_IMAGE);
            common.AddChildren(EXPANDED_IMAGE);
            common.AddChildren(BACKGROUND_START_COLOR);
            common.AddChildren(BACKGROUND_STOP_COLOR);

            root.AddChildren(common);

            ThemeNodeModel loginPage = new ThemeNodeModel(LOGIN_PAGE);
            loginPage.AddChildren(LOGIN_BOX_IMAGE);
            loginPage.AddChildren(TEXTBOX_IMAGE);
            loginPage.AddChildren(LOGIN_BUTTON_IMAGE);

            root.AddChildren(loginPage);

            ThemeNodeModel registerPage = new ThemeNodeModel(REGISTER_PAGE);
            registerPage.AddChildren(TOP_LEFT_INSIDE_BOX_IMAGE);
            registerPage.AddChildren(TOP_MIDDLE_INSIDE_BOX_IMAGE);
            registerPage.AddChildren(TOP_RIGHT_INSIDE_BOX_IMAGE);
            registerPage.AddChildren(MIDDLE_LEFT_INSIDE_BOX_IMAGE);
            registerPage.AddChildren(MIDDLE_INSIDE_BOX_COLOR);
            registerPage.AddChildren(MIDDLE_RIGHT_INSIDE_BOX_IMAGE);
            registerPage.AddChildren(BOTTOM_LEFT_INSIDE_BOX_IMAGE);
            registerPage.AddChildren(BOTTOM_MIDDLE_INSIDE_BOX_IMAGE);
            registerPage.AddChildren(BOTTOM_RIGHT_INSIDE_BOX_IMAGE);
            registerPage.AddChildren(REGISTER_BUTTON_IMAGE);

            root.AddChildren(registerPage);

            ThemeNodeModel misc = new ThemeNodeModel(MISC);
            misc.AddChildren(PAGE_BACKGROUND_START_COLOR);
            misc.AddChildren(PAGE_BACKGROUND_STOP_COLOR);
            misc.AddChildren(LOADER_BACKGROUND_START_COLOR);
            misc.AddChildren(LOADER_BACKGROUND_STOP_COLOR);
            misc.AddChildren(LOADER_BORDER_START_COLOR);
            misc.AddChildren(LOADER_BORDER_STOP_COLOR);

            root.AddChildren(misc);

            imagesTree.RootModelNode = root;
            // The tree is shown and expanded before any document lookup, so it can be used while
            // the names below are still loading.
            imagesTree.ExpandAll();

            // Fill document names dictionary
            SilverDispatcher.StartThread(() =>
            {
                // Each image id is resolved to its document through the service, one call per
                // image. Images whose document is not found get no entry, and two images with the
                // same name would make Add throw.
                if (EditorContext != null && EditorContext.ThemeData != null && EditorContext.ThemeData.Images != null)
                {
                    foreach (var image in EditorContext.ThemeData.Images)
                    {
                        Document doc = documentServiceClient.GetDocument(SilverServices.Context, image.Id);
                        if (doc != null)
                            documentDictionary.Add(image.Name, doc.DocumentName);
                    }
                }

                SilverDispatcher.Send(() =>
                {
                });
            });
        }

        #endregion

        #region Methods - imagesTree_SelectedNodeChanged

        private void imagesTree_SelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            if (args.NodeModel is ThemeNodeModel)
            {
                // The stored document name is shown first; the branches below then clear it or
                // replace it, depending on the kind of node.
                selectedNode = args.NodeModel.Label;
                tbDocumentName.Text = documentDictionary.ContainsKey(selectedNode) ? documentDictionary[selectedNode] : string.Empty;

                // Category headers carry no value, so all editing controls are hidden.
                if (selectedNode == COMMON || selectedNode == LOGIN_PAGE || selectedNode == REGISTER_PAGE || selectedNode == MISC)
                {
                    tbDocumentName.Text = string.Empty;
                    tbTitle.Text = string.Empty;
                    brdColor.Visibility = Visibility.Collapsed;
                    btnAddImage.Visibility = Visibility.Collapsed;
                    btnAddColor.Visibility = Visibility.Collapsed;
                }
                else if (selectedNode == BACKGROUND_COLOR
                    || selectedNode == MIDDLE_BOX_COLOR
                    || selectedNode == MIDDLE_INSIDE_BOX_COLOR
                    || selectedNode == BACKGROUND_START_COLOR
                    || selectedNode == BACKGROUND_STOP_COLOR
                    || selectedNode == PAGE_BACKGROUND_START_COLOR
                    || selectedNode == PAGE_BACKGROUND_STOP_COLOR
                    || selectedNode == LOADER_BACKGROUND_START_COLOR
                    || selectedNode == LOADER_BACKGROUND_STOP_COLOR
                    || selectedNode == LOADER_BORDER_START_COLOR
                    || selectedNode == LOADER_BORDER_STOP_COLOR
                    )
                {
                    // Color slots keep the color string itself in the image id, for example
                    // "#3366CC". That id is shown as text and painted on the swatch, and a slot
                    // with no image shows empty text.
                    btnAddImage.Visibility = Visibility.Collapsed;
                    btnAddColor.Visibility = Visibility.Visible;
                    tbTitle.SetTranslationKey("Color:");

                    ThemeImage image = EditorContext.GetThemeImage(args.NodeModel.Label);
                    tbDocumentName.Text = image != null ? image.Id : tbDocumentName.Text = string.Empty;
                    brdColor.Visibility = Visibility.Visible;
                    brdColor.Background = new SolidColorBrush(ColorUtilities.GetColorFromString(tbDocumentName.Text));
                }
                else
                {
                    // Any other leaf is an image slot, which keeps the document name already put
                    // into the text box.
                    tbTitle.SetTranslationKey("Document Name:");
                    brdColor.Visibility = Visibility.Collapsed;
                    btnAddImage.Visibility = Visibility.Visible;
                    btnAddColor.Visibility = Visibility.Collapsed;
                }

                // A slot that already has a value offers Edit and an empty one offers Add;
                // category nodes end here with Add, since their text was cleared.
                if (!string.IsNullOrEmpty(tbDocumentName.Text))
                {
                    btnAddImage.SetTranslationKey("Edit");
                    btnAddColor.SetTranslationKey("Edit");
                }
                else
                {
                    btnAddImage.SetTranslationKey("Add");
                    btnAddColor.SetTranslationKey("Add");
                }
            }

            else
            {
                // A node that is not a ThemeNodeModel clears the selection and the shown value.
                selectedNode = string.Empty;
                tbDocumentName.Text = string.Empty;
                tbTitle.Text = string.Empty;
                brdColor.Visibility = Visibility.Collapsed;
                btnAddImage.Visibility = Visibility.Visible;
                btnAddColor.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Methods - Overrides

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

            // ShowDialog returns a nullable bool, and only an explicit true goes on.
            bool? result = openFileDialog.ShowDialog();

            if (result.HasValue && result.Value == true)
            {
                // Process input file
                FileInfo fileInfo = new FileInfo(openFileDialog.FileName);

                if (fileInfo != null)
                {
                    // The file is read on the UI thread before the worker starts; GetFileData
                    // shows a read error and then rethrows it.
                    FileData fileData = GetFileData(fileInfo);
                    // The slot is captured now so that the upload and the later update apply to
                    // the node that was clicked, even if the selection changes while the worker
                    // runs.
                    string node = selectedNode;

                    SilverDispatcher.StartThread(() =>
                    {
                        Document doc;
                        string documentId = null;

                        ThemeImage image = EditorContext.GetThemeImage(node);
                        // There are three cases. A slot with an id whose document exists is
                        // updated in place and keeps its id. A slot with an id whose document is
                        // gone gets a new document and a new id. A slot without an id gets a new
                        // document.
                        if (image != null && !string.IsNullOrEmpty(image.Id))
                        {
                            // If the selected image already has a document, update it
                            doc = documentServiceClient.GetDocument(SilverServices.Context, image.Id);
                            if (doc != null)
                            {
                                documentServiceClient.UpdateDocument(SilverServices.Context, image.Id, fileData, false);
                                documentId = image.Id;
                            }
                            else
                            {
                                // If image as id available in theme data but not in documents create a new one and overwrite the id
                                documentId = AddDocument(fileData, fileInfo.Extension, node);
                            }
                        }
                        else
                        {
                            // Otherwise create a new one
                            documentId = AddDocument(fileData, fileInfo.Extension, node);
                        }

                        // The theme data is updated back on the UI thread. The text box is
                        // refreshed only if the same slot is still selected, using the name format
                        // AddDocument gives, for example "Ocean Login Box Image".
                        SilverDispatcher.Send(() =>
                        {
                            // Update in theme image
                            EditorContext.UpdateThemeImage(node, documentId);
                            if (selectedNode == node)
                                tbDocumentName.Text = string.Format("{0} {1}", ThemeName, node);
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Creates a hidden document, named after the theme and the slot, in the themes folder and
        /// returns the id the service assigns. documentType is FileInfo.Extension, which keeps the
        /// leading dot, such as ".png".
        /// </summary>
        private string AddDocument(FileData fileData, string documentType, string node)
        {
            string documentId;
            Document document = new Document()
            {
                EntityFolderID = THEMES_SYSTEM_FOLDER,
                DocumentName = string.Format("{0} {1}", ThemeName, node),
                Hidden = true,
                DocumentType = documentType
            };

            // Add new document
            documentId = documentServiceClient.AddDocumentInFolder(SilverServices.Context, document, fileData);
            return documentId;
        }

        /// <summary>
        /// Loads a whole file into a FileData that holds its name and bytes; a null file gives
        /// null.
        /// </summary>
        public FileData GetFileData(FileInfo file)
        {
            if (file == null)
                return null;

            FileData result = new FileData() { FileName = file.Name };

            try
            {
                using (var reader = file.OpenRead())
                using (var binReader = new BinaryReader(reader))
                {

                    // The buffer is sized from the file length and filled with a single Read call.
                    var bfile = new byte[file.Length];
                    binReader.Read(bfile, 0, bfile.Length);

                    result.Contents = bfile;
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user and then rethrown, so the caller still sees the
                // failure.
                MessageDialog.Error(ex.Message);
                throw;
            }

            return result;
        }

        private void ButtonAddColor_Click(object sender, RoutedEventArgs e)
        {
            // Create the window
            EditThemeElement dialog = new EditThemeElement() { WindowTitle = "Create Color" };

            // The picker is shown without its recent-colors list.
            SilverColorPanel panel = new SilverColorPanel() { ShowRecentColors = false };
            dialog.EditorContent = panel;

            // Show returns before the user chooses, so the result is handled in Closed.
            // selectedNode is read at that point, so the color goes to whichever slot is selected
            // when the dialog closes.
            dialog.Closed += (obj, args) =>
            {
                // Only a confirmed dialog with a picked, named color updates the slot.
                if (dialog.DialogResult.GetValueOrDefault() && dialog.DialogResult != null)
                {
                    DesignerColor designerColor = panel.DesignerColor;

                    // A color name such as "#FF3366CC" becomes "#3366CC" by dropping the two
                    // characters after the '#'. That string is stored directly as the slot id with
                    // no document, then shown as text and on the swatch.
                    if (designerColor != null && !string.IsNullOrEmpty(designerColor.ColorName))
                    {
                        // Remove the extra FF
                        string id = designerColor.ColorName.Remove(1, 2);

                        // Update in theme image
                        EditorContext.UpdateThemeImage(selectedNode, id);
                        tbDocumentName.Text = id;

                        brdColor.Background = new SolidColorBrush(ColorUtilities.GetColorFromString(id));
                    }
                }
            };

            dialog.Show();
        }

        #endregion
    }
}
