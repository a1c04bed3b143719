/*
 * A templated control standing for one merge data field, identified by a field key taken from an
 * input element's name attribute. The key can come from the constructor, from parsed HTML or from
 * an XElement, and GetElement writes it back as <input name="key"/>. The control offers three
 * renderings: a bracketed Run for the document path, a bracketed C1 run for run time, and a
 * non-editable hyperlink for design time. Once SetDesignContainer has been called, the context
 * menu can delete that container through the MergeRichTextEditor obtained from GetProvidedStuff.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using System.Windows.Documents;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using C1.Silverlight.RichTextBox.Documents;
using NorbeTix.UI.Providers;
using C1.Silverlight.RichTextBox;
using TorveNor.Utilities.Data;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    [TemplatePart(Name = "txt", Type = typeof(TextBlock))]
    public partial class DataFieldElement : ContentControl, IRichUIElement
    {
        private String fieldKey;

        private String lastVisualState = String.Empty;
        private TextBlock txt = null;

        /// <summary>
        /// The C1 inline hosting this element on the design surface; while it is null, Delete is
        /// shown disabled and DeleteSelf does nothing.
        /// </summary>
        private C1.Silverlight.RichTextBox.Documents.C1Inline container = null;

        /// <summary>
        /// Every other constructor chains here, so the component is initialised before any key is
        /// set.
        /// </summary>
        private DataFieldElement()
        {
            this.InitializeComponent();
        }
        internal DataFieldElement(String fieldKey) : this()
        {
            FieldKey = fieldKey;
        }

        internal DataFieldElement(XElement element) : this(){
            SetElement(element);
        }
        internal DataFieldElement(C1HtmlElement element) : this() {
            SetElement(element);
        }

        public void RunAction()
        {

        }

        /// <summary>
        /// Delete stays disabled until a design container exists; Select Data Field hands this
        /// element to the editor, which chooses the new key.
        /// </summary>
        public void ShowContextMenu()
        {
            ContextMenuItem delete = new ContextMenuItem("Delete", String.Empty, DeleteSelf, false) { Disabled = container == null };
            ContextMenuItem dataField = new ContextMenuItem("Select Data Field", String.Empty, SelectNewDataField, false);

            ContextMenuView menu = new ContextMenuView(new ContextMenuItem[] { delete, dataField });
            menu.AutoCloseMenu = menu.AutoHideMenu = true;
            menu.Highlighted = true;
            menu.HasIcons = true;
            menu.ShowAtRight(this);
        }
        private void DeleteSelf(ContextMenuItem item)
        {
            if (container == null)
            {
                return;
            }
            MergeRichTextEditor editor = this.GetProvidedStuff<MergeRichTextEditor>();
            if (editor == null)
            {
                return;
            }
            editor.DeleteInline(container);
        }
        private void SelectNewDataField(ContextMenuItem item)
        {
            MergeRichTextEditor editor = this.GetProvidedStuff<MergeRichTextEditor>();
            if (editor == null)
            {
                return;
            }
            editor.SelectNewField(this);

        }
        internal String FieldKey
        {
            get
            {
                return fieldKey;
            }
            set
            {
                // Assigning the same value returns early and leaves the text block untouched.
                if (fieldKey == value)
                {
                    return;
                }
                fieldKey = value;
                // Before the template is applied txt is null; OnApplyTemplate later shows whatever
                // key was set by then.
                if (txt != null)
                {
                    txt.Text = String.IsNullOrWhiteSpace(fieldKey) ? "[n/a]" : fieldKey;
                }
            }
        }


        internal void SetElement(C1HtmlElement element)
        {
            // Unlike the XElement overload, a null or non-input element is ignored rather than
            // rejected, and a missing name attribute keeps the current key.
            if (element == null || element.Name != "input")
            {
                return;
            }
            if (element.Attributes.ContainsKey("name"))
            {
                this.FieldKey = element.Attributes["name"];
            }

        }
        internal Inline BuildVisual()
        {
            return new Run { Text = String.Format("[{0}]", fieldKey) };
        }

        public void SetElement(XElement element)
        {
            // The XName comparison with "input" matches only an input element with no namespace;
            // any other element throws.
            if (element == null || element.Name != "input")
            {
                throw new InvalidOperationException("Invalid element type.");
            }
            XAttribute nameAtt = element.Attribute("name");
            if (nameAtt != null)
            {
                this.FieldKey = nameAtt.Value;
            }
        }

        public XElement GetElement()
        {
            XElement ele = new XElement("input");
            // When the key is null, SetAttributeValue adds no name attribute, giving a bare
            // <input/>.
            ele.SetAttributeValue("name", fieldKey);
            return ele;
        }

        
        public C1Inline GetRuntimeView()
        {
            return new C1.Silverlight.RichTextBox.Documents.C1Run() { Text = String.Format("[{0}]", fieldKey) };
        }

        public C1Inline GetDesignTimeView()
        {
            // Design time shows "<<key>>" inside a non-editable hyperlink so the field behaves as
            // one unit, while run time shows "[key]".
            C1.Silverlight.RichTextBox.Documents.C1Hyperlink link = new C1.Silverlight.RichTextBox.Documents.C1Hyperlink() { IsEditable = false };
            C1.Silverlight.RichTextBox.Documents.C1Run run = new C1.Silverlight.RichTextBox.Documents.C1Run()
            {
                Text = String.Format("<<{0}>>", fieldKey),
                Cursor = Cursors.Arrow,
            };      
            
            link.Inlines.Add(run);
            return link;
        }

        public void SetDesignContainer(C1.Silverlight.RichTextBox.Documents.C1Inline container)
        {
            this.container = container;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            txt = GetTemplateChild("txt") as TextBlock;
            if (txt != null)
            {
                txt.Text = String.IsNullOrWhiteSpace(fieldKey) ? "[n/a]" : fieldKey;
            }
            // Resetting the remembered state forces UpdateVisualState to call GoToState on the
            // newly applied template, even though the state name has not changed.
            lastVisualState = String.Empty;
            UpdateVisualState();
        }

        private void UpdateVisualState()
        {
            String theState = "Normal";
            if (lastVisualState != theState)
            {
                VisualStateManager.GoToState(this, lastVisualState = theState, true);
            }
        }
    }
}
