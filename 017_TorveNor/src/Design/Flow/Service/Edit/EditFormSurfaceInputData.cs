using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.ComponentData;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// What the form designer's input data editor shows: the form's input data definitions. Edits
    /// go straight to the form, which sets itself as the form of each definition.
    /// </summary>
    public class EditFormSurfaceInputData
    {
        private readonly FormSurface surface;

        public EditFormSurfaceInputData(FormSurface surface)
        {
            this.surface = surface;
        }

        [PropertyClassification(10, "Input Data", "Data")]
        public FormInputDataDescription[] InputData
        {
            get { return this.surface.InputData; }
            set { this.surface.InputData = value; }
        }
    }
}
