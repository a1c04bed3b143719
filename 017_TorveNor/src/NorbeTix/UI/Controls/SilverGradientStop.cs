/*
 * Wraps one DesignerGradient stop so it can be edited in the designer, with change notifications
 * for its first and last flags and its offset. When it is built with a SilverGradientModel, every
 * offset edit is checked by that model before it is stored.
 */
using System;

using NorbeTix.UI.Utilities;
using Welnotec.Components;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
namespace NorbeTix.UI.Controls
{
    public class SilverGradientStop : DesignerGradient
    {
        public SilverGradientStop() { }

        /// <summary>
        /// Copies the color and offset of the given stop. The model is kept so later offset edits
        /// can be checked against it.
        /// </summary>
        public SilverGradientStop(DesignerGradient designerGradient, SilverGradientModel model)
        {
            this.Color = designerGradient.Color;
            this.Offset = designerGradient.Offset;
            this.model = model;
        }
        private SilverGradientModel model;

        private bool isFirst;
        public bool IsFirst
        {
            get
            {
                return this.isFirst;
            }
            set
            {
                this.isFirst = value;
                OnPropertyChanged("IsFirst");
            }
        }

        private bool isLast;
        public bool IsLast
        {
            get
            {
                return this.isLast;
            }
            set
            {
                this.isLast = value;
                OnPropertyChanged("IsLast");
            }
        }

        public double OffsetValue
        {
            get
            {
                return this.Offset;
            }
            set
            {
                // Offsets are kept to two decimals, so 0.456 becomes 0.46. The rounded value is
                // what the model checks.
                double newValue = Math.Round(value, 2);

                if (this.model != null)
                {
                    // A rejected value leaves Offset unchanged, but the change notification below
                    // is still raised.
                    if (this.model.IsOffsetValid(this, newValue))
                    {
                        this.Offset = newValue;
                    }
                }
                else
                {
                    this.Offset = newValue;
                }

                OnPropertyChanged("OffsetValue");
            }
        }

        /// <summary>
        /// Gives the stop a new colour (its Color change is raised for the views that show it).
        /// </summary>
        public void UpdateColor(string color)
        {
            Color = color;
        }

        public static DesignerGradient DefaultGradient
        {
            // A new instance is returned on each read: black at offset 1.
            get { return new DesignerGradient { Color = "Black", Offset = 1 }; }
        }
    }
}
