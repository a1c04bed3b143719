/*
 * Defines a composite form control that consumes form data, supports translation, and carries a
 * label that is either static or bound through a label data name.
 */
using TorveNor.ComponentData;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Components;
namespace TorveNor.Design.Form.ComponentData.Composite
{
    public interface ICompositeControl: ISilverFormDataConsumer, IDataConsumer, ITranslate
    {
        /// <summary>
        /// These constants are internal, so only code in this assembly can read them.
        /// </summary>
        internal const string COMPOSITE_CONTROL_CATEGORY_NAME = "Controls";
        internal const string QUICK_ADD_WATERMARK = "Set Data Name And Label";
        internal const string COMPOSITE_LABEL_DATANAME = "Composite Label";

		string Label { get; set; } 
		string LabelDataName { get; set; }
		bool StaticLabel { get; set; }
	}
	
}
