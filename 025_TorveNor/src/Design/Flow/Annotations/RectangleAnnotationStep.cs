/*
 * Defines a rectangle annotation step with corner-radius and shadow settings, and adds
 * shape_showTitle set to false to the base step's extra data. Its defaults match
 * RectangleAnnotation's, but its shadow colour and depth are tied only to HasShadow, and each
 * setter skips notification when the value is unchanged.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class RectangleAnnotationStep : BaseAnnotationStep
    {
		/// <summary>
		/// cornerRange backs CornerRadius. The defaults are radius 4, no shadow, colour "DarkGray"
		/// and depth 5.
		/// </summary>
		[WritableValue]
		private double cornerRange = 4;
		[WritableValue]
		private bool hasShadow = false;
        [WritableValue]
		private string shadowColor = "DarkGray";
        [WritableValue]
		private double shadowDepth = 5;

        public RectangleAnnotationStep() { }

        [DataMember]
		[PropertyClassification(30, "Corner radius", new[] { "Display" })]
		public double CornerRadius
        {
            get { return cornerRange; }
            set
            {
                // Because NaN never equals itself, assigning NaN here always passes this check and
                // raises a notification.
                if (cornerRange == value)
                    return;
                cornerRange = value;
                OnPropertyChanged(nameof(CornerRadius));
            }            
        }

		[DataMember]
		[PropertyClassification(10, "Has shadow", new[] { "Display", "Shadow" })]
        public bool HasShadow
        {
            get
            {
                return hasShadow;
            }
            set
            {
                if (hasShadow == value)
                    return;
                hasShadow = value;
                OnPropertyChanged(nameof(HasShadow));
            }
        }

		[PropertyClassification(20, "Color", new[] { "Display", "Shadow" })]
		[PropertyHiddenByValue(nameof(HasShadow), false)]
        [DataMember, ColorPickerEditor]
		public string ShadowColor
        {
            get { return shadowColor; }
            set
            {
                if (shadowColor == value)
                    return;
                shadowColor = value;
                OnPropertyChanged(nameof(ShadowColor));
            }            
        }

		[PropertyClassification(30, "Depth", new[] { "Display", "Shadow" })]
		[PropertyHiddenByValue(nameof(HasShadow), false)]
        [DataMember]
		public double ShadowDepth
        {
            get { return shadowDepth; }
            set
            {
                if (shadowDepth == value)
                    return;
                shadowDepth = value;
                OnPropertyChanged(nameof(ShadowDepth));
            }            
        }
        public override DataPair[] GetAdditionalData()
        {
            // A null base result is replaced by an empty list, so the returned data always ends
            // with shape_showTitle set to false, after whatever entries the base supplies.
            return (base.GetAdditionalData() ?? new DataPair[] { })
                .ToList()
                .Also(list =>
                {
                    list.Add(new DataPair("shape_showTitle", false));
                })
                .ToArray();
        }
    }
}
