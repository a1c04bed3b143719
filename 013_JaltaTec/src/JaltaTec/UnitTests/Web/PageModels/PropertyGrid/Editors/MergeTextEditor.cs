/*
 * Page model for the merge-text editor in the property grid. ShowEditor looks up the merge-string
 * button inside the field container on every call and clicks it.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class MergeTextEditor : BaseEditor
    {
        public MergeTextEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        private IWebElement ShowEditorElement
        {
            get =>  FieldContainer.FindElementSafe(By.ClassName("dpc-editor-merge-string__button")) ;
        }

        public void ShowEditor()
        {
            ShowEditorElement.Click();
        }
        
    }
}
