/*
 * HubSpotValue wraps one untyped property value and gives typed views of it. Its text, decimal,
 * date and boolean getters convert the held object, and the Is* checks test whether its text form
 * parses. DecisionsPropertyDescriptor lets a HubSpotDataType's dictionary entries act as component
 * properties: it reads through GetPropertyByName and writes by wrapping the value for SetProperty.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Decisions.HubSpot.DataTypes
{
    [DataContract]
    public class HubSpotValue
    {
        /// <summary>
        /// May hold any object or null. Some setters below replace it with a string rather than a
        /// typed value.
        /// </summary>
        private object _val;
        public HubSpotValue(object value)
        {
            this._val = value;
        }

        public string TextValue
        {
            get
            {
                if (this._val == null) return null;
                return (this._val.ToString());
            }
            set { this._val = value; }
        }
        public bool HasValue { get { return _val != null; } }
        public Decimal NumberValue
        {
            get
            {
                // Null reads as 0; any other value goes through Convert.ToDecimal, e.g. the string
                // "12.5" gives 12.5, and a value that cannot be converted throws.
                if (this._val == null) return 0;
                return (this._val is Decimal) ? (Decimal)this._val : Convert.ToDecimal(this._val);
            }
            set
            {
                this._val = value;
            }
        }

        public bool IsNumber
        {
            get
            {
                Decimal num;
                // Checks the text form, so it can disagree with NumberValue: a null value gives
                // false here but 0 there.
                return Decimal.TryParse(this.TextValue, out num);
            }
        }
        public DateTime DateValue
        {
            get
            {
                // Null reads as DateTime's default value rather than throwing.
                if (this._val == null) return new DateTime();
                return (this._val is DateTime) ? (DateTime)this._val : Convert.ToDateTime(this._val);
            }
            set
            {
                // Stores a short date string, not a DateTime, so the time of day is dropped and
                // later reads parse the text again.
                this.TextValue = value.ToShortDateString();
            }
        }

        public bool IsDate
        {
            get
            {
                DateTime date;
                return DateTime.TryParse(this.TextValue, out date);
            }
        }
        public bool BooleanValue
        {
            get
            {
                if (this._val == null) return false;
                // Values that are not bool are parsed from text, where only true or false in any
                // letter case succeed; e.g. "yes" throws.
                return (this._val is Boolean) ? (Boolean)this._val : Boolean.Parse(this.TextValue);
            }
            set
            {
                // Stores the text "True" or "False".
                this.TextValue = value.ToString();
            }
        }

        public bool IsBoolean
        {
            get
            {
                Boolean val;
                return Boolean.TryParse(this.TextValue, out val);
            }
        }

        /// <summary>
        /// The unconverted held object; HubSpotDataType.SetProperty and the descriptor pass it on
        /// as is.
        /// </summary>
        public object RawValue
        {
            get
            {
                return _val;
            }
        }
        public override string ToString()
        {
            return TextValue;
        }
    }

    public class DecisionsPropertyDescriptor : PropertyDescriptor
    {
        private Type _valueType;

        /// <summary>
        /// Marks each property with DataMemberAttribute. valueType is the value's type at the time
        /// the descriptor was built.
        /// </summary>
        public DecisionsPropertyDescriptor(string key, Type valueType) : base(key, new Attribute[] { new DataMemberAttribute() }) 
        {
            this._valueType = valueType;
        }
        public override Type ComponentType
        {
            get { return typeof(HubSpotDataType); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return _valueType; }
        }


        #region PropertyDescriptor Members

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override object GetValue(object component)
        {
            // A name absent from the dictionary reads as an empty string through
            // GetPropertyByName.
            return ((HubSpotDataType)component).GetPropertyByName(Name).RawValue;
        }

        /// <summary>
        /// Stores null under the name, so the key stays present.
        /// </summary>
        public override void ResetValue(object component)
        {
            ((HubSpotDataType)component).SetProperty(this.Name, new HubSpotValue(null));
        }

        /// <summary>
        /// Wrapping the value selects the SetProperty overload that stores RawValue.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            ((HubSpotDataType)component).SetProperty(this.Name, new HubSpotValue(value));
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        #endregion
    }
    
}
