/*
 * Gives access to a rich-text input in the property grid. RichText wraps the field container in a
 * rich-text control that is created on first use and then reused. OpenRichTextDialog clicks the
 * three-dots button.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

public class RichTextInputEditor : BaseEditor
{
    RichTextControl richTextControl = null;
    public RichTextInputEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

    public RichTextControl RichText
    {
        get
        {
            if (richTextControl == null)
                richTextControl = new RichTextControl(_driver, FieldContainer);
            return richTextControl;
        }
    }

    public void OpenRichTextDialog()
        => FieldContainer.FindElementSafe(By.ClassName("dp-three-dots-btn-blue")).Click();
}
