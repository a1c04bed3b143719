/*
 * Lets DesignerThickness properties be edited through a DesignerThicknessFacade. Convert turns a
 * stored thickness into a facade holding four sides and a uniform value, and turns the facade back
 * into a thickness. GetEditorData tells the editor the facade's type name and the Define selection
 * option. On the facade, UseUniformValue decides whether one uniform value or the four sides are
 * used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities.Logging;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class ThicknessEditorAttribute : ComplexTypeEditorAttribute, IRuntimeSelectablePropertyEditor, Internal.IUseOverridenType
    {
        /// <summary>
        /// Used only to record exceptions raised while building editor data.
        /// </summary>
        Log log = new Log(typeof(ThicknessEditorAttribute));
        public override Type TypeOverride
        {
            get { return typeof(DesignerThicknessFacade); }
        }

        /// <summary>
        /// Always true, so the overriding facade type is used.
        /// </summary>
        public bool UseOverridenType
        {
            get
            {
                return true;
            }
        }

        public override object Convert(Type targetType, object value)
        {
            if (value != null)
            {
                if (value.GetType().Equals(typeof(DesignerThickness)))
                {
                    var f = (DesignerThickness)value;
                    var ret = new DesignerThicknessFacade(f.Left, f.Top, f.Right, f.Bottom);
                    // The uniform value is the smallest side, and it is switched on only when all
                    // four sides are equal. For example, sides 1,2,3,4 give UniformValue 1 and
                    // UseUniformValue false.
                    ret.UniformValue = Math.Min(f.Left, Math.Min(f.Top, Math.Min(f.Right, f.Bottom)));
                    ret.UseUniformValue = f.Left == f.Top && f.Left == f.Right && f.Left == f.Bottom;
                    return ret;
                }
                else if (value.GetType().Equals(typeof(DesignerThicknessFacade)))
                {
                    var f = (DesignerThicknessFacade)value;
                    // When the uniform switch is on, the four sides are ignored and only
                    // UniformValue is kept. Otherwise the sides are passed in Top, Right, Bottom,
                    // Left order.
                    if(f.UseUniformValue)
                        return new DesignerThickness(f.UniformValue);
                    else
                        return new DesignerThickness(f.Top, f.Right, f.Bottom, f.Left);
                }
            }

            // Null values and values of other types come back unchanged.
            return value;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // Builds a new dictionary and does not start from any base data.
            Dictionary<string, object> data = new Dictionary<string, object>();

            try
            {
                //DesignerThicknessFacade results are not assigned to a property based on the facade type.
                //Therefore this ensures the correct type is passed to the editor
                if (member != null && member.MemberType != null)
                {
                    data["TypeName"] = typeof(DesignerThicknessFacade).FullName;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            // Set even when TypeName is skipped or an exception was logged.
            data["ObjectSelectionOptions"] = ObjectSelectionOptions.Define;
            return data;
        }

        #region IDesignerPropertyAttribute Members

        /// <summary>
        /// Offers this editor at runtime for DesignerThickness properties.
        /// </summary>
        public Type[] GetForTypes()
        {
            return new[] { typeof(DesignerThickness) };
        }

        #endregion
    }
    
    /// <summary>
    /// Serializable editing form of a thickness. Every setter raises PropertyChanged with the
    /// property's name.
    /// </summary>
    [DataContract]
    public class DesignerThicknessFacade : System.ComponentModel.INotifyPropertyChanged
    {
        private double uniformValue;
        /// <summary>
        /// first is the backing field of Left.
        /// </summary>
        private double first, top, right, bottom;
        private bool useUniformValue = false;

        /// <summary>
        /// For example, (2,2,2,2) gives UniformValue 2 and UseUniformValue true. (1,4,2,3) gives
        /// UniformValue 1, and UseUniformValue stays false.
        /// </summary>
        public DesignerThicknessFacade(double left, double top, double right, double bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
            if (top == bottom && top == left && top == right)
            {
                this.UniformValue = top;
                this.UseUniformValue = true;
            }
            else
            {
                this.UniformValue = Math.Min(top, Math.Min(bottom, Math.Min(left, right)));
            }
        }

        /// <summary>
        /// Classification orders 1 to 6 place the switch, the uniform value and the four sides in
        /// the "Thickness" group.
        /// </summary>
        [DataMember]
        [PropertyClassification(1, "Uniform", new[] { "Thickness" })]
        public virtual bool UseUniformValue
        {
            get
            {
                return useUniformValue;
            }
            set
            {
                useUniformValue = value;
                OnPropertyChanged("UseUniformValue");
            }
        }

        /// <summary>
        /// Its last visibility flag is false, while the four sides pass true, so the uniform value
        /// and the sides are treated oppositely by the UseUniformValue switch.
        /// </summary>
        [DataMember]
        [PropertyClassification(2, "Value", new[] { "Thickness" })]
        [PropertyHiddenByValue("UseUniformValue", true, false)]
        public virtual double UniformValue
        {
            get
            {
                return uniformValue;
            }
            set
            {
                uniformValue = value;
                OnPropertyChanged("UniformValue");
            }
        }

        [DataMember]
        [PropertyClassification(3, "Left", new[] { "Thickness" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double Left
        {
            get
            {
                return first;
            }
            set
            {
                first = value;
                OnPropertyChanged("Left");
            }
        }
        [DataMember]
        [PropertyClassification(4, "Top", new[] { "Thickness" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double Top
        {
            get
            {
                return top;
            }
            set
            {
                top = value;
                OnPropertyChanged("Top");
            }
        }
        [DataMember]
        [PropertyClassification(5, "Right", new[] { "Thickness" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double Right
        {
            get
            {
                return right;
            }
            set
            {
                right = value;
                OnPropertyChanged("Right");
            }
        }
        [DataMember]
        [PropertyClassification(6, "Bottom", new[] { "Thickness" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double Bottom
        {
            get
            {
                return bottom;
            }
            set
            {
                bottom = value;
                OnPropertyChanged("Bottom");
            }
        }

        public override string ToString()
        {
            // For example, sides 1,2,3,4 print as "Left:1,Top:2,Right:3,Bottom:4".
            return string.Format("Left:{0},Top:{1},Right:{2},Bottom:{3}", Left, Top, Right, Bottom);
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is attached, which is the case while the constructor sets
        /// the first values.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
