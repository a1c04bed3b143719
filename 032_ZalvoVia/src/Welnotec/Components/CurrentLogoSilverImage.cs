/*
 * Defines a sealed image component with a single designer-settable CSS class that raises a change
 * notification when set.
 */
using System.Collections.Generic;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using EditorType = TorveNor.Design.ConfigurationStorage.Attributes.EditorTypeAttribute.EditorType;
using TorveNor.Design.Flow.Mapping;

namespace Welnotec.Components
{
    public sealed class CurrentLogoSilverImage : ContentBase<object>
    {
        string cssClass;

        [WritableValue, PropertyClassification(-5, "Css Class", new[] { "View"}), SelectStringEditor(nameof(CssClassList))]
        public string CssClass {
            get => cssClass;
            set { cssClass = value; OnPropertyChanged(nameof(CssClass)); }
        }

        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// Accepts form data but ignores it, including null, and never sets ConsumeDataReturnValue.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
        }

        /// <summary>
        /// Returning null declares no input data for this component.
        /// </summary>
        public DataDescription[] InputData => null;
    }
}
