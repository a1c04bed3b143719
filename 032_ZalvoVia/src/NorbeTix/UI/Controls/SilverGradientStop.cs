/*
 * A gradient stop that an editor can bind to. It carries a back-reference to its owning model,
 * flags for being the first or last stop, and an OffsetValue setter that rounds the new offset and
 * lets the model reject it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls
{
    public class SilverGradientStop : DesignerGradient
    {
        #region Default Properities

        /// <summary>
        /// Stays null when the parameterless constructor is used, and then offsets are not checked.
        /// </summary>
        SilverGradientModel model;

        public SilverGradientStop()
        {}

        public SilverGradientStop(DesignerGradient designerGradient, SilverGradientModel model)
        {
            Color = designerGradient.Color;
            Offset = designerGradient.Offset;
            this.model = model;
        }

        public static DesignerGradient DefaultGradient
        {
            get
            {
                // Returns a new instance on every read, so changing one does not affect the next.
                return new DesignerGradient() { Color = "Black", Offset = 1.0 };
            }
        }

        bool isFirst;
        public bool IsFirst
        {
            get
            {
                return isFirst;
            }
            set
            {
                isFirst = value;
                OnPropertyChanged("IsFirst");
            }
        }

        bool isLast;

        public bool IsLast
        {
            get
            {
                return isLast;
            }
            set
            {
                isLast = value;
                OnPropertyChanged("IsLast");
            }
        }

        public double OffsetValue
        {
            get
            {
                return Offset;
            }
            set
            {
                // Rounded to two decimals first, so 0.456 becomes 0.46 and the model's check sees
                // the rounded value.
                double newOffset = Math.Round(value, 2);

                if ( model != null ) {
                    if ( model.IsOffsetValid( this, newOffset ) )
                        Offset = newOffset;
                } else {    
                    Offset = newOffset;
                }

                // Raised even when the model rejects the value and Offset keeps its old one.
                OnPropertyChanged("OffsetValue");
            }
        }

        #endregion
    }
}
