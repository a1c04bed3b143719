/*
 * Exposes the time span control found in this editor's field container, so tests can work with it
 * through the editor.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class TimespanEditor : BaseEditor
    {
        private TimeSpanEditorElement timeSpan = null;

        public TimespanEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
        }

        public TimeSpanEditorElement TimeSpan
        {
            get
            {
                // The control is created on first access and the same one is returned afterward.
                if (timeSpan == null) timeSpan = new TimeSpanEditorElement(this, FieldContainer);
                return timeSpan;
            }
        }

    }
}
