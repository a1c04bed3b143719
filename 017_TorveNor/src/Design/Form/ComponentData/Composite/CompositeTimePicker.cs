/*
 * Implements a form time picker that stores its value as a TimeSpan and moves it in and out
 * through DateTime parsing and formatting. Server data is keyed by DataName, server state by
 * ComponentId, and client data pairs the value, as 12-hour text, with the label. GetValue and
 * SetValue convert between the stored Value and a time of day. The other members route through
 * them or assign Value directly.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.Composite;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    [Writable]
    [ServerData(Type = PropertyValueType.DataName)]
    [PropertyHiddenByValue("StaticInput", false, false)]
    [Category("Input")]
    public class CompositeTimePicker: BaseCompositeDataControl<TimeSpan>, IControlDataToClientDataConverter
    {
        const string TIME_FORMAT = "hh:mm:ss tt";
        
        public CompositeTimePicker()
            : base()
        {
            this.ComponentName = "Time Picker";
            this.defaultComponentName = "Time Picker";
        }

        protected override TimeSpan GetValue()
        {
            DateTime result;
            // The stored value is turned into text and reparsed. A TimeSpan such as 14:30:00
            // parses as that time today, giving 14:30:00 back. Text that cannot be parsed gives
            // zero.
            if (DateTime.TryParse(Value.ToString(), out result))
            {
                return result.TimeOfDay;
            }
            return new TimeSpan();
        }

        private TimeSpan defaultTime = new TimeSpan();

        // Add Support For Defaulting a Composite Time Picker to a different time instead of 00:00:00 #56100
        [WritableValue]
        [ClientOption]
        [PropertyClassification(101, "Time", new[] { "Common Properties" })]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public override TimeSpan DefaultValue
        {
            get
            {
                // The configured time is returned only for static input. Otherwise the default
                // reads as midnight, even though the setter has stored a value.
                if (StaticInput)
                {
                    return defaultTime;
                }
                return new TimeSpan();
            }
            set
            {
                defaultTime = value;
                OnPropertyChanged("DefaultValue");
            }
        }

        protected override bool SetValue(TimeSpan value)
        {
            // Only hours, minutes and seconds survive. For example, 1.02:03:04.5 becomes 02:03:04
            // on today's date, dropping days and milliseconds.
            DateTime t = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, value.Hours, value.Minutes, value.Seconds);
            DateTime oldValue;
            if (DateTime.TryParse(Value.ToString(), out oldValue))
            {
                var compare = DateTime.Compare(t, oldValue);
                // Returns true only when the time actually changed, or when the old value could
                // not be parsed.
                if (compare != 0)
                {
                    Value = t.TimeOfDay;
                    return true;
                }
            }
            else
            {
                this.Value = t.TimeOfDay;
                return true;
            }

            return false;
        }

        public DataPair[] GetServerStateData()
        {
            var ret = new List<DataPair>();
            ret.Add(new DataPair(ComponentId, this.GetValue()));
            return ret.ToArray();
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(ComponentId))
            {
                // The entry must be a boxed TimeSpan. A missing key leaves the value unchanged.
                this.SetValue((TimeSpan)serverStateData[ComponentId]);
            }
        }

        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get
            {
                var dict = new Dictionary<string, object>();
                dict.Add(this.DataName, this.GetValue());
                return dict;
            }
            set
            {
                if (value == null)
                    return;

                if (value.ContainsKey(this.DataName))
                {
                    object tempValue = value[this.DataName];
                    // Any non-TimeSpan entry, including a time string, becomes zero. It is written
                    // back into the caller's dictionary before being applied.
                    TimeSpan valueParsed = tempValue is TimeSpan ? (TimeSpan) tempValue : new TimeSpan(0, 0, 0);
                    value[this.DataName] = valueParsed;
                    this.SetControlValue(new FormDataDictionary(value));
                }

                // The label is applied even when the dictionary has no entry for the data name.
                this.SetLabelValueFromFlow(value);
            }
        }

        [PropertyHidden]
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] ClientData
        {
            get
            {
                return new TorveNor.ServiceLayer.Services.ContextData.DataPair[]
                {
                    new TorveNor.ServiceLayer.Services.ContextData.DataPair(this.DataName, this.GetClientValue()),
                    new TorveNor.ServiceLayer.Services.ContextData.DataPair(this.LabelDataName, this.labelFromData),
                };
            }
            set
            {
                TorveNor.ServiceLayer.Services.ContextData.DataPair dataName = value.FirstOrDefault(t => t.Name == this.DataName);
                if (dataName != null)
                {
                    var dataValue = dataName.OutputValue as string;
                    DateTime parsedDate;
                    DateTime.TryParse(dataValue, out parsedDate);

                    // A failed parse leaves parsedDate at MinValue, so text that cannot be parsed,
                    // or a non-string value, resets the time to zero.
                    if (parsedDate.Equals(DateTime.MinValue))
                    {
                        this.Value = new TimeSpan();
                    }
                    else 
                    {
                        this.Value = parsedDate.TimeOfDay;
                    }
                }
            }
        }

        string GetClientValue()
        {
            var internalTime = this.GetValue();
            
            // The time is added to DateTime.MinValue only so that it can be formatted. For
            // example, 14:30:00 becomes "02:30:00 PM".
            var result = DateTime.MinValue.Add(internalTime).ToString(TIME_FORMAT);
            return result;
            
        }

        public bool SetServerData(IDictionary<string, object> serverData)
        {
            // Always reports success, whatever the setter applied.
            this.ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return this.ServerData;
        }

        private string buttonCssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Button Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ButtonCssClass
        {
            get
            {
                return this.buttonCssClass;
            }
            set
            {
                this.buttonCssClass = value;
                this.OnPropertyChanged("ButtonCssClass");
            }
        }
    }
}
