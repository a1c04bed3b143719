/*
 * Uses `StringArrayEditor` behavior unchanged for long text fields and adds no members of its own.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class LongTextEditor : StringArrayEditor
    {
        public LongTextEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) {}
    }
}
