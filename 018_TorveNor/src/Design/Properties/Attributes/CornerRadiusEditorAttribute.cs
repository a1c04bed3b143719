using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class CornerRadiusEditorAttribute : ComplexTypeEditorAttribute, IRuntimeSelectablePropertyEditor, Internal.IUseOverridenType
    {
        private Log log = new Log(typeof(CornerRadiusEditorAttribute));
        public override Type TypeOverride
        {
            get
            {
                return typeof(DesignerCornerRadiusFacade);
            }
        }

        public bool UseOverridenType
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Chooses the direction from the runtime type of value and does not consult targetType. A
        /// radius becomes a facade with its four corners copied. A facade becomes a radius built
        /// from the single value when UseUniformValue is set, or from its four corner values
        /// otherwise. Null and any other type are returned unchanged.
        /// </summary>
        public override object Convert(Type targetType, object value)
        {
            if (value != null)
            {
                if (value.GetType().Equals(typeof(TorveNor.Data.DataTypes.DesignerCornerRadius)))
                {
                    TorveNor.Data.DataTypes.DesignerCornerRadius radius = (TorveNor.Data.DataTypes.DesignerCornerRadius)value;
                    DesignerCornerRadiusFacade temp = new DesignerCornerRadiusFacade(radius.TopLeft, radius.TopRight, radius.BottomRight, radius.BottomLeft);
                    return temp;
                }
                else if (value.GetType().Equals(typeof(DesignerCornerRadiusFacade)))
                {
                    DesignerCornerRadiusFacade radius = (DesignerCornerRadiusFacade)value;
                    TorveNor.Data.DataTypes.DesignerCornerRadius temp;
                    if (radius.UseUniformValue)
                        temp = new TorveNor.Data.DataTypes.DesignerCornerRadius(radius.UniformValue);
                    else
                        temp = new TorveNor.Data.DataTypes.DesignerCornerRadius(radius.BottomLeft, radius.BottomRight, radius.TopLeft, radius.TopRight);
                    return temp;
                }
            }
            return value;
        }

        /// <summary>
        /// Tells the editor which type to build. TypeName is added only when the member's type is
        /// known, while ObjectSelectionOptions.Define is always set. Any exception while filling
        /// TypeName is logged, and the dictionary is still returned.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            try
            {
                if (member != null && member.MemberType != null)
                {
                    result["TypeName"] = typeof(DesignerCornerRadiusFacade).FullName;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            result["ObjectSelectionOptions"] = ObjectSelectionOptions.Define;
            return result;
        }

        /// <summary>
        /// Runtime selection offers this editor only for DesignerCornerRadius properties.
        /// </summary>
        public Type[] GetForTypes()
        {
            return new Type[] { typeof(TorveNor.Data.DataTypes.DesignerCornerRadius) };
        }
    }


    [System.Runtime.Serialization.DataContract]
    public class DesignerCornerRadiusFacade : System.ComponentModel.INotifyPropertyChanged
    {
        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(1, "Uniform", "Corner Radius")]
        public virtual bool UseUniformValue
        {
            get { return useUniformValue; }
            set { useUniformValue = value; OnPropertyChanged("UseUniformValue"); }
        }

        /// <summary>
        /// The fields first, top, right and bottom hold TopLeft, TopRight, BottomRight and
        /// BottomLeft respectively, and uniformValue holds UniformValue.
        /// </summary>
        private double uniformValue, first, top, right, bottom;
        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(2, "Value", "Corner Radius")]
        [PropertyHiddenByValue("UseUniformValue", true, false)]
        public virtual double UniformValue
        {
            get { return uniformValue; }
            set { uniformValue = value; OnPropertyChanged("UniformValue"); }
        }

        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(3, "Top Left", "Corner Radius")]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double TopLeft
        {
            get { return first; }
            set { first = value; OnPropertyChanged("TopLeft"); }
        }

        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(4, "Top Right", "Corner Radius")]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double TopRight
        {
            get { return top; }
            set { top = value; OnPropertyChanged("TopRight"); }
        }

        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(5, "Bottom Right", "Corner Radius")]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double BottomRight
        {
            get { return right; }
            set { right = value; OnPropertyChanged("BottomRight"); }
        }

        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(6, "Bottom Left", "Corner Radius")]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double BottomLeft
        {
            get { return bottom; }
            set { bottom = value; OnPropertyChanged("BottomLeft"); }
        }

        public DesignerCornerRadiusFacade(double topLeft, double topRight, double bottomRight, double bottomLeft)
        {
            this.TopLeft = topLeft;
            this.TopRight = topRight;
            this.BottomRight = bottomRight;
            this.BottomLeft = bottomLeft;
            // When all four corners are equal, the facade starts in uniform mode with that value,
            // so 4,4,4,4 gives UniformValue 4 and UseUniformValue true. Otherwise UniformValue is
            // preset to the smallest corner, so 2,5,3,8 gives 2 while UseUniformValue stays false.
            if (topLeft == topRight && topLeft == bottomRight && topLeft == bottomLeft)
            {
                this.UniformValue = this.top;
                this.UseUniformValue = true;
            }
            else
            {
                this.UniformValue = Math.Min(topLeft, Math.Min(topRight, Math.Min(bottomRight, bottomLeft)));
            }
        }

        public override string ToString()
        {
            return "";
        }

        bool useUniformValue = false;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property; when there are no subscribers, nothing
        /// happens.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
