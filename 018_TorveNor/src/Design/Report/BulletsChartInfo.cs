/*
 * Chart settings for a bullet chart: target, ok and good values, a bullet type, a label format and
 * a minimum and maximum. Each setter stores its value in a backing field and then calls
 * OnPropertyChanged with the property's own name. The attributes mark every setting as writable
 * and serialized, and place them under "Chart Settings" at editor positions 4 to 10. Values are
 * stored as given, with no cross-check between the thresholds and the range.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.UserObjectInstances;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report
{
    [Writable]
    [DataContract]
    public class BulletsChartInfo : ChartInfo
    {
        /// <summary>
        /// Backing fields are protected, so derived classes can reach them without raising
        /// notifications. All of them except max start at the type's default.
        /// </summary>
        protected int targetValue;
        protected int okValue;
        protected int goodValue;
        protected int min;
        /// <summary>
        /// Starts at 100 to agree with the DefaultValue(100) on Maximum, so a new chart's range is
        /// 0 to 100.
        /// </summary>
        protected int max = 100;
        protected BulletType bulletsType;
        protected BulletLabelFormat bulletsLabelFormat;

        /// <summary>
        /// Sets the chart type to Bullet and turns off custom colours for this chart kind.
        /// </summary>
        public BulletsChartInfo()
        {
            ChartType = ChartType.Bullet;
            CanUseCustomColors = false;
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(4, "Target value", new string[] { "Chart Settings" })]
        public int TargetValue
        {
            get { return targetValue; }
            set
            {
                targetValue = value;
                OnPropertyChanged("TargetValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(5, "Ok value", new string[] { "Chart Settings" })]
        public int OkValue
        {
            get { return okValue; }
            set
            {
                okValue = value;
                OnPropertyChanged("OkValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(6, "Good value", new string[] { "Chart Settings" })]
        public int GoodValue
        {
            get { return goodValue; }
            set
            {
                goodValue = value;
                OnPropertyChanged("GoodValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(7, "Bullets type", new string[] { "Chart Settings" })]
        public BulletType BulletsType
        {
            get { return bulletsType; }
            set
            {
                bulletsType = value;
                OnPropertyChanged("BulletsType");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(8, "Bullets label format", new string[] { "Chart Settings" })]
        public BulletLabelFormat BulletsLabelFormat
        {
            get { return bulletsLabelFormat; }
            set
            {
                bulletsLabelFormat = value;
                OnPropertyChanged("BulletsLabelFormat");
            }
        }

        /// <summary>
        /// DefaultValue(0) matches the initial value of min, so a new chart reports its minimum as
        /// the default.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyClassification(9, "Minimum", new string[] { "Chart Settings" })]
        [DefaultValue(0)]
        public int Minimum
        {
            get { return min; }
            set
            {
                min = value;
                OnPropertyChanged("Minimum");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(10, "Maximum", new string[] { "Chart Settings" })]
        [DefaultValue(100)]
        public int Maximum
        {
            get { return max; }
            set
            {
                max = value;
                OnPropertyChanged("Maximum");
            }
        }

    }
}
