/*
 * Defines a rectangular annotation step with a corner radius and an optional drop shadow, each an
 * editable, serializable property with a default value. Every setter returns early when the value
 * is unchanged and raises OnPropertyChanged only for a real change. Additional data adds
 * shape_showTitle set to false.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class RectangleAnnotationStep : BaseAnnotationStep
    {
        /// <summary>
        /// Backs CornerRadius and stays at 4 until edited.
        /// </summary>
        [WritableValue]
        private double cornerRange = 4d;
        [WritableValue]
        private bool hasShadow = false;
        /// <summary>
        /// A color name string, edited through the color picker on ShadowColor.
        /// </summary>
        [WritableValue]
        private string shadowColor = "DarkGray";
        [WritableValue]
        private double shadowDepth = 5d;

        [PropertyClassification(30, "Corner radius", new string[] {"Display"})]
        [DataMember]
        public double CornerRadius
        {
            get { return this.cornerRange; }
            set
            {
                // The double is compared with ==, so only an exactly equal value skips the
                // notification.
                if(this.cornerRange == value) return;
                this.cornerRange = value;
                this.OnPropertyChanged("CornerRadius");
            }
        }

        [DataMember]
        [PropertyClassification(10, "Has shadow", new string[] {"Display", "Shadow"})]
        public bool HasShadow
        {
            get { return this.hasShadow; }
            set
            {
                if(this.hasShadow == value) return;
                this.hasShadow = value;
                this.OnPropertyChanged("HasShadow");
            }
        }

        /// <summary>
        /// Hidden in the property grid while HasShadow is false, as is ShadowDepth.
        /// </summary>
        [DataMember]
        [PropertyClassification(20, "Color", new string[] {"Display", "Shadow"})]
        [PropertyHiddenByValue(nameof(HasShadow), false, hide:true)]
        [ColorPickerEditor]
        public string ShadowColor
        {
            get { return this.shadowColor; }
            set
            {
                if(this.shadowColor == value) return;
                this.shadowColor = value;
                this.OnPropertyChanged("ShadowColor");
            }
        }

        [DataMember]
        [PropertyClassification(30, "Depth", new string[] {"Display", "Shadow"})]
        [PropertyHiddenByValue(nameof(HasShadow), false, hide:true)]
        public double ShadowDepth
        {
            get { return this.shadowDepth; }
            set
            {
                if (this.shadowDepth == value) return;
                this.shadowDepth = value;
                this.OnPropertyChanged("ShadowDepth");
            }
        }

        public override DataPair[] GetAdditionalData()
        {
            return new List<DataPair>(base.GetAdditionalData() ?? new DataPair[0]).Also(list =>
            {
                // Appended after the base pairs, so the title flag is present in every result.
                list.Add(new DataPair("shape_showTitle", false));
            }).ToArray();
        }
    }
}
