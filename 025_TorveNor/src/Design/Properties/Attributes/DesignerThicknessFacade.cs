/*
 * Editable four-sided thickness for a designer property grid, serialized as a data contract, with
 * an optional single uniform value. Each property setter stores its value and raises
 * PropertyChanged with the property's name. Setters never update one another, so changing
 * UniformValue or UseUniformValue leaves Left, Top, Right and Bottom as they were. The constructor
 * works out the uniform state from the four sides it is given. The uniform value and the four
 * sides carry PropertyHiddenByValue on UseUniformValue with opposite last arguments.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties.Attributes
{
    [DataContract]
    public class DesignerThicknessFacade : INotifyPropertyChanged
    {

        public DesignerThicknessFacade(double left, double top, double right, double bottom)
        {
            // These assignments go through the setters, but no handler can be attached yet, so
            // this class's OnPropertyChanged raises nothing here.
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;

            // All four sides equal, e.g. (2, 2, 2, 2), gives UniformValue 2 and UseUniformValue
            // true.
            if (top == bottom && top == left && top == right)
            {
                UniformValue = top;
                UseUniformValue = true;
            }
            else
            {
                // Unequal sides leave UseUniformValue false and seed UniformValue with the
                // smallest side: for left 1, top 4, right 2, bottom 3 it is 1.
                UniformValue = Math.Min(top, Math.Min(bottom, Math.Min(left, right)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        [PropertyClassification(1, "Uniform", new string[] { "Thickness" })]
        public virtual bool UseUniformValue
        {
            get { return useUniformValue; }
            set
            {
                useUniformValue = value;
                OnPropertyChanged(nameof(UseUniformValue));
            }
        }

        private bool useUniformValue = false;

        double uniformValue;

        [DataMember]
        [PropertyClassification(2, "Value", new string[] { "Thickness" })]
        [PropertyHiddenByValue("UseUniformValue", true, false)]
        public virtual double UniformValue
        {
            get => uniformValue;
            set
            {
                uniformValue = value;
                OnPropertyChanged(nameof(UniformValue));
            }
        }

        /// <summary>
        /// Backing field for Left.
        /// </summary>
        double first;

        [DataMember]
        [PropertyClassification(3, "Left", new string[] { "Thickness" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double Left
        {
            get => first;
            set
            {
                first = value;
                OnPropertyChanged(nameof(Left));
            }
        }

        double top;

        [DataMember]
        [PropertyClassification(4, "Top", new string[] { "Thickness" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double Top
        {
            get => top;
            set
            {
                top = value;
                OnPropertyChanged(nameof(Top));
            }
        }

        double right;

        [DataMember]
        [PropertyClassification(5, "Right", new string[] { "Thickness" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double Right
        {
            get => right;
            set
            {
                right = value;
                OnPropertyChanged(nameof(Right));
            }
        }

        double bottom;

        [DataMember]
        [PropertyClassification(6, "Bottom", new string[] { "Thickness" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double Bottom
        {
            get => bottom;
            set
            {
                bottom = value;
                OnPropertyChanged(nameof(Bottom));
            }
        }

        /// <summary>
        /// Only the four sides are written; the uniform flag and value do not appear.
        /// </summary>
        public override string ToString()
        {
            return $"Left:{Left},Top:{Top},Right:{Right},Bottom:{Bottom}";
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
