/*
 * Start-flow button drawn as an image, whose one property of its own is the raw image bytes,
 * written to storage and shown in the grid.
 */
using System;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Utilities.validation.Rules;

namespace Welnotec.Components
{
    public class SilverStartFlowImageButton : BaseStartFlowButton<Object>
    {
        byte[] image;

        [WritableValue]
        [PropertyClassification(1, "Image", new string[] { "Common Properties" })]
        public byte[] Image
        {
            get
            {
                return image;
            }
            set
            {
                // The array reference is kept as given, not copied, so later changes to the
                // caller's array show here.
                image = value;
                OnPropertyChanged("Image");
            }
        }
    }
}
