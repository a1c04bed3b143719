/*
 * Shortcut editor that behaves as a string editor; its Initialize override only calls the base.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    class ShortcutEditor : StringEditor
    {
        public ShortcutEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        protected override void Initialize()
        {
            base.Initialize();
        }
    }
}
