/*
 * Stores a grid row's or column's sizing: a layout type plus optional minimum, maximum and
 * requested sizes. Each property raises PropertyChanged only when its value really changes. Unset
 * sizes are kept as null and shown as NaN.
 */
using System;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Forms;
using Welnotec.Designers.Forms.Containers.Internals;

namespace Welnotec.Designers.Forms.Containers
{
    [Writable]
    public abstract class SilverGridLayoutEntity : INotifyPropertyChanged
    {
        #region Properties

        [WritableValue, PropertyHidden]
        public Guid Id { get; set; }

        [WritableValue]
        public virtual double MinSize
        {
            // Reading an unset size gives NaN, and writing NaN clears it. The explicit NaN test is
            // needed because NaN never equals NaN; without it, setting NaN twice would notify
            // twice. MaxSize and RequestedSize follow the same rule.
            get { return minSize ?? Double.NaN; }
            set
            {
                if ((minSize.HasValue && minSize.Value == value) || (!minSize.HasValue && Double.IsNaN(value)))
                    return;

                minSize = Double.IsNaN(value) ? (double?)null : value;
                OnPropertyChanged(nameof(MinSize));
            }
        }

        [WritableValue]
        public virtual double MaxSize
        {
            get { return maxSize ?? Double.NaN; }
            set
            {
                if ((maxSize.HasValue && maxSize.Value == value) || (!maxSize.HasValue && Double.IsNaN(value)))
                    return;

                maxSize = Double.IsNaN(value) ? (double?)null : value;
                OnPropertyChanged(nameof(MaxSize));
            }
        }

        [WritableValue]
        public virtual double RequestedSize
        {
            get { return requestedSize ?? Double.NaN; }
            set
            {
                if ((requestedSize.HasValue && requestedSize.Value == value) || (!requestedSize.HasValue && Double.IsNaN(value)))
                    return;

                requestedSize = Double.IsNaN(value) ? (double?)null : value;
                OnPropertyChanged(nameof(RequestedSize));
            }
        }

        [PropertyClassification(0, "Resize type", "Layout")]
        [WritableValue]
        public LayoutElementType LayoutType
        {
            get { return layoutType; }
            set
            {
                if (layoutType == value)
                    return;

                layoutType = value;
                OnPropertyChanged(nameof(LayoutType));
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Writes the text form that the grid's advanced definitions parse: Fixed gives "50",
        /// Resize gives "2*" and Grow gives "30+". An unset size appears as NaN.
        /// </summary>
        public override string ToString()
        {
            if (layoutType == LayoutElementType.Fixed)
                return $"{requestedSize ?? Double.NaN}";
            var format = (layoutType == LayoutElementType.Resize) ? "{0}*" : "{0}+";
            return string.Format(format, requestedSize ?? Double.NaN);
        }

        #region fields
        private double? minSize;
        private double? maxSize;
        /// <summary>
        /// New entities start as Resize with size 20, which ToString shows as "20*".
        /// </summary>
        private double? requestedSize = 20.0;
        private LayoutElementType layoutType = LayoutElementType.Resize;
        #endregion
    }
}
