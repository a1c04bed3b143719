/*
 * Declares editor attributes for charts, colors, corner radii and dates, each naming a client
 * editor and building its editor data in GetEditorData. The two chart editors can read a named
 * property off the edited object by reflection and pass that property's value to the editor. The
 * corner radius editor edits DesignerCornerRadius values through DesignerCornerRadiusFacade:
 * TypeOverride names the facade, Convert maps between the two types in both directions, and the
 * facade raises PropertyChanged on every property set. The date editor edits values as Date
 * objects and converts between Date, DateTime and DateTime?.
 */
namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Passes the editor the value of a named property of the target as AvailableChartParts, or
    /// null when no property name was given.
    /// </summary>
    public class ChartPartPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public ChartPartPickerEditorAttribute()
            : base(
                "Silverdark.Components.Page.Charts.ChartPartPicker,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "ChartPartPicker"
                )
        {
        }

        /// <summary>
        /// Stores the name of the property that GetTarget reads the available chart parts from.
        /// </summary>
        public ChartPartPickerEditorAttribute(string AvalibleChartPartProperty)
            : this()
        {
            this.availbleChartPartsPropertyName = AvalibleChartPartProperty;
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            System.Collections.Generic.Dictionary<string, object> toReturn = new System.Collections.Generic.Dictionary<string, object>();
            toReturn["AvailableChartParts"] = this.GetTarget(target, member);
            return toReturn;
        }

        /// <summary>
        /// Name of the target property that holds the available chart parts; when it is null, no
        /// property is read.
        /// </summary>
        public string availbleChartPartsPropertyName
        {
            get;
            set;
        }

        /// <summary>
        /// Returns null when the property name or the target is null. Otherwise it reads the first
        /// instance property, public or not, whose name matches exactly; such a property must
        /// exist, or data[0] throws IndexOutOfRangeException.
        /// </summary>
        private object GetTarget(object target, MemberInformation member)
        {
            if (this.availbleChartPartsPropertyName != null && target != null)
            {
                System.Reflection.MemberInfo[] data =
                    target.GetType()
                        .FindMembers(
                            System.Reflection.MemberTypes.Property,
                            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                            | System.Reflection.BindingFlags.NonPublic, (m, c) =>
                                m.Name.Equals((string) c) && m is System.Reflection.PropertyInfo,
                            this.availbleChartPartsPropertyName);

                System.Reflection.PropertyInfo propInfo = (System.Reflection.PropertyInfo) data[0];
                return propInfo.GetValue(target, null);
            }
            return null;
        }
    }

    public class ChartSeriesEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private const string EDITOR_TYPE_NAME =
            "Silverdark.Editors.ChartSeriesEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        /// <summary>
        /// Key under which the series source is placed in the editor data.
        /// </summary>
        public const string ChartSeriesSource = "ChartSeriesSource";

        public ChartSeriesEditorAttribute()
            : base(
                EDITOR_TYPE_NAME,
                "ChartSeriesEditor"
                )
        {
        }

        /// <summary>
        /// Names the target property whose value becomes the series source.
        /// </summary>
        public ChartSeriesEditorAttribute(string chartInfoPropertyName)
            : this()
        {
            this.ChartInfoPropertyName = chartInfoPropertyName;
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            System.Collections.Generic.Dictionary<string, object> toReturn =
                new System.Collections.Generic.Dictionary<string, object>();

            // With no property name (null, empty or whitespace), the edited object itself is the
            // series source; otherwise the value of the named property is.
            if (string.IsNullOrWhiteSpace(this.ChartInfoPropertyName))
            {
                toReturn[ChartSeriesSource] = target;
            }
            else
            {
                toReturn[ChartSeriesSource] = this.GetTarget(target, member);
            }
            return toReturn;
        }

        public string ChartInfoPropertyName
        {
            get;
            set;
        }

        /// <summary>
        /// Uses the same lookup as the chart part picker: a null name or target gives null, and a
        /// missing property makes data[0] throw.
        /// </summary>
        private object GetTarget(object target, MemberInformation member)
        {
            if (this.ChartInfoPropertyName != null && target != null)
            {
                System.Reflection.MemberInfo[] data =
                    target.GetType()
                        .FindMembers(
                            System.Reflection.MemberTypes.Property,
                            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                            | System.Reflection.BindingFlags.NonPublic, (m, c) =>
                                m.Name.Equals((string) c) && m is System.Reflection.PropertyInfo,
                            this.ChartInfoPropertyName);

                System.Reflection.PropertyInfo propInfo = (System.Reflection.PropertyInfo) data[0];
                return propInfo.GetValue(target, null);
            }
            return null;
        }
    }

    public class ColorPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private const string EDITOR_CLASS_NAME =
            "Silverdark.Editors.ColorEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        /// <summary>
        /// Keys under which the two flags reach the editor.
        /// </summary>
        public const string UseHexStringKey = "GetSetHexCode";
        public const string PickOnlySolidColorKey = "PickSolidColorOnly";
        private bool useHexString;
        private bool pickOnlySolidColor;

        /// <summary>
        /// Defaults to using hex strings and picking solid colors only.
        /// </summary>
        public ColorPickerEditorAttribute()
            : this(true, true)
        {
        }

        /// <summary>
        /// Chains with pickOnlySolidColor set to true; for example, new
        /// ColorPickerEditorAttribute(false) sends GetSetHexCode false and PickSolidColorOnly true.
        /// </summary>
        public ColorPickerEditorAttribute(bool useHexString)
            : this(useHexString, true)
        {
            this.useHexString = useHexString;
        }

        /// <summary>
        /// Passes only the editor type name to the base, with no view name.
        /// </summary>
        public ColorPickerEditorAttribute(bool useHexString, bool pickOnlySolidColor)
            : base(EDITOR_CLASS_NAME)
        {
            this.useHexString = useHexString;
            this.pickOnlySolidColor = pickOnlySolidColor;
        }

        /// <summary>
        /// Both flags are sent on every call.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            System.Collections.Generic.Dictionary<string, object> toReturn =
                new System.Collections.Generic.Dictionary<string, object>();

            toReturn[UseHexStringKey] = this.useHexString;
            toReturn[PickOnlySolidColorKey] = this.pickOnlySolidColor;

            return toReturn;
        }
    }

    /// <summary>
    /// Edits a DesignerCornerRadius through DesignerCornerRadiusFacade, which exposes a uniform
    /// option alongside the four corners.
    /// </summary>
    [RuntimeSelectablePropertyEditor]
    public class CornerRadiusEditorAttribute : ComplexTypeEditorAttribute, IRuntimeSelectablePropertyEditor,
        Internal.IUseOverridenType
    {
        private Log log = new Log(typeof(CornerRadiusEditorAttribute));

        public override System.Type TypeOverride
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
        /// Maps a DesignerCornerRadius to a new facade, and a facade back to a new
        /// DesignerCornerRadius. The runtime type must match exactly; null or any other value is
        /// returned unchanged.
        /// </summary>
        public override object Convert(System.Type targetType, object value)
        {
            if (value != null)
            {
                if (value.GetType().Equals(typeof(TorveNor.Data.DataTypes.DesignerCornerRadius)))
                {
                    var cornerRadius = (TorveNor.Data.DataTypes.DesignerCornerRadius) value;
                    // The facade constructor decides whether the four corners count as uniform.
                    var designerCornerRadiusFacade =
                        new DesignerCornerRadiusFacade(
                            cornerRadius.TopLeft,
                            cornerRadius.TopRight,
                            cornerRadius.BottomRight,
                            cornerRadius.BottomLeft);

                    return designerCornerRadiusFacade;
                }

                if (value.GetType().Equals(typeof(DesignerCornerRadiusFacade)))
                {
                    var designerCornerRadiusFacade = (DesignerCornerRadiusFacade) value;
                    TorveNor.Data.DataTypes.DesignerCornerRadius toReturn;
                    // A uniform facade yields a radius built from UniformValue alone, and the four
                    // per-corner values are ignored.
                    if (designerCornerRadiusFacade.UseUniformValue)
                        toReturn =
                            new TorveNor.Data.DataTypes.DesignerCornerRadius(
                                designerCornerRadiusFacade.UniformValue); // all values are the same
                    else
                    {
                        // Otherwise the four corner values are passed individually, and
                        // UniformValue is ignored.
                        toReturn =
                            new TorveNor.Data.DataTypes.DesignerCornerRadius(
                                designerCornerRadiusFacade.BottomLeft,
                                designerCornerRadiusFacade.BottomRight,
                                designerCornerRadiusFacade.TopLeft,
                                designerCornerRadiusFacade.TopRight);
                    }

                    return toReturn;
                }
            }
            return value;
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // TypeName is added only when member and its type are known, and any exception there
            // is logged. ObjectSelectionOptions.Define is added in every case.
            var toReturn = new System.Collections.Generic.Dictionary<string, object>();
            try
            {
                if ((member != null) && (member.MemberType != null))
                {
                    toReturn["TypeName"] = typeof(DesignerCornerRadiusFacade).FullName;
                }
            }
            catch (System.Exception e)
            {
                log.Error(e);
            }
            toReturn["ObjectSelectionOptions"] = ObjectSelectionOptions.Define;
            return toReturn;
        }

        public System.Type[] GetForTypes()
        {
            return new[] { typeof(TorveNor.Data.DataTypes.DesignerCornerRadius) };
        }
    }

    [System.Runtime.Serialization.DataContract]
    public class DesignerCornerRadiusFacade : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When all four corners are equal, UniformValue takes that value and UseUniformValue
        /// becomes true. Otherwise UniformValue is the smallest corner and UseUniformValue stays
        /// false.
        /// </summary>
        public DesignerCornerRadiusFacade(double topLeft, double topRight, double bottomRight, double bottomLeft)
        {
            this.TopLeft = topLeft;
            this.TopRight = topRight;
            this.BottomRight = bottomRight;
            this.BottomLeft = bottomLeft;
            if ((topLeft == topRight) && (topLeft == bottomRight) && (topLeft == bottomLeft))
            {
                // this.top backs TopRight; all four corners are equal in this branch, so any of
                // them gives the same value.
                this.UniformValue = this.top;
                this.UseUniformValue = true;
            }
            else
            {
                // For example, corners 4, 2, 6 and 8 give UniformValue 2, with UseUniformValue
                // left false.
                this.UniformValue = System.Math.Min(topLeft, System.Math.Min(topRight, System.Math.Min(bottomRight, bottomLeft)));
            }
        }
        
        private bool useUniformValue = false;

        /// <summary>
        /// When this is true, Convert builds the radius from UniformValue only.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(1, "Uniform", new string[] { "Corner Radius" })]
        public virtual bool UseUniformValue
        {
            get
            {
                return this.useUniformValue;
            }
            set
            {
                this.useUniformValue = value;
                this.OnPropertyChanged("UseUniformValue");
            }
        }

        private double uniformValue;

        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(2, "Value", new string[] { "Corner Radius" })]
        [PropertyHiddenByValue("UseUniformValue", true, false)]
        public virtual double UniformValue
        {
            get
            {
                return this.uniformValue;
            }
            set
            {
                this.uniformValue = value;
                this.OnPropertyChanged("UniformValue");
            }
        }

        /// <summary>
        /// Backing field for TopLeft; the fields first, top, right and bottom back TopLeft,
        /// TopRight, BottomRight and BottomLeft respectively.
        /// </summary>
        private double first;

        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(3, "Top Left", new string[] { "Corner Radius" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double TopLeft
        {
            get
            {
                return this.first;
            }
            set
            {
                this.first = value;
                this.OnPropertyChanged("TopLeft");
            }
        }

        private double top;

        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(4, "Top Right", new string[] { "Corner Radius" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double TopRight
        {
            get
            {
                return this.top;
            }
            set
            {
                this.top = value;
                this.OnPropertyChanged("TopRight");
            }
        }

        private double right;

        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(5, "Bottom Right", new string[] { "Corner Radius" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double BottomRight
        {
            get
            {
                return this.right;
            }
            set
            {
                this.right = value;
                this.OnPropertyChanged("BottomRight");
            }
        }

        private double bottom;
        
        [System.Runtime.Serialization.DataMember]
        [PropertyClassification(6, "Bottom Left", new string[] { "Corner Radius" })]
        [PropertyHiddenByValue("UseUniformValue", true, true)]
        public virtual double BottomLeft
        {
            get
            {
                return this.bottom;
            }
            set
            {
                this.bottom = value;
                this.OnPropertyChanged("BottomLeft");
            }
        }

        /// <summary>
        /// Gives an empty string whatever the corner values are.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Checks for subscribers first, because the event is null when none are attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [RuntimeSelectablePropertyEditor]
    public class DateEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        public DateEditorAttribute()
            : base(
                "Silverdark.Editors.DatePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "DateEditor")
        {
        }

        /// <summary>
        /// Values are edited as Date objects, and Convert maps to and from them.
        /// </summary>
        public override System.Type TypeOverride
        {
            get
            {
                return typeof(TorveNor.Data.DataTypes.Date);
            }
        }

        public override object Convert(System.Type targetType, object value)
        {
            // Null goes straight to the base conversion.
            if (value == null)
                return base.Convert(targetType, value);

            // Converting to Date: a DateTime keeps only its date part, so a value at 14:30 becomes
            // midnight of the same day.
            if (targetType.Equals(typeof(TorveNor.Data.DataTypes.Date)))
            {
                if (value is System.DateTime)
                    return new TorveNor.Data.DataTypes.Date(((System.DateTime?) value).Value.Date);

                if (value is System.DateTime?)
                {
                    return new TorveNor.Data.DataTypes.Date((System.DateTime?) value);
                }
            }
            else
            {
                // Converting from Date to DateTime unwraps Date.Value a second time, while
                // converting to DateTime? returns Date.Value as it is.
                if (targetType.Equals(typeof(System.DateTime)) && value is TorveNor.Data.DataTypes.Date)
                {
                    return ((TorveNor.Data.DataTypes.Date) value).Value.Value;
                }

                if (targetType.Equals(typeof(System.DateTime?)) && value is TorveNor.Data.DataTypes.Date)
                {
                    return ((TorveNor.Data.DataTypes.Date) value).Value;
                }
            }

            // Any other pair of target type and value falls through to the base conversion.
            return base.Convert(targetType, value);
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            System.Collections.Generic.Dictionary<string, object> toReturn =
                new System.Collections.Generic.Dictionary<string, object>();

            // IsDate is always true.
            toReturn["IsDate"] = true;

            var memberType =
                TorveNor.Utilities.TypeUtilities.FindTypeByFullName(member.MemberType.FullName, true);

            // IsNullable is true for Date and DateTime? members and false otherwise, for example
            // for plain DateTime; member must not be null.
            if (memberType.Equals(typeof(TorveNor.Data.DataTypes.Date)) ||
                memberType.Equals(typeof(System.DateTime?)))
                toReturn["IsNullable"] = true;
            else
                toReturn["IsNullable"] = false;

            return toReturn;
        }

        /// <summary>
        /// Only plain DateTime is listed, although GetEditorData also reports on Date and DateTime?
        /// members.
        /// </summary>
        public System.Type[] GetForTypes()
        {
            return new[] {typeof(System.DateTime)};
        }
    }
}
