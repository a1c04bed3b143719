/*
 * Abstract base for annotations placed on a flow. It is serialized both through the Writable
 * storage attributes and through DataContract, and the KnownType list names the three concrete
 * kinds so they round-trip through the abstract type. It carries an id and a display name.
 * Subclasses raise PropertyChanged either with OnPropertyChanged for one name or with
 * ChangeProperty, which assigns and notifies only on a real change. Subclasses supply SetBounds to
 * map a drawn rectangle onto their own geometry.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    [DataContract]
    [KnownType(typeof(ArrowAnnotation))]
    [KnownType(typeof(RectangleAnnotation))]
    [KnownType(typeof(ImageAnnotation))]
    public abstract class FlowAnnotation : INotifyPropertyChanged, IFlowEntity
    {
        [WritableValue]
        private string id = Guid.NewGuid().ToString();

        [WritableValue]
        private string name = "Annotation";

        public abstract void SetBounds(double x, double y, double width, double height);

        [PropertyHidden]
        [DataMember]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                if (id == value)
                    return;

                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        [PropertyClassification(0, "Name", new string[] { "General Information" })]
        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name == value)
                    return;

                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares with object.Equals, so null against null counts as equal and the call returns
        /// false with nothing raised. On a change it assigns through the ref, then raises
        /// propertyName (skipped when blank), then each additional name, with a null array treated
        /// as empty. For example, ChangeProperty(ref w, 5, "Width", "Area") with w at 3 raises
        /// Width and then Area, and returns true.
        /// </summary>
        protected bool ChangeProperty<T>(ref T property, T newValue, string propertyName = null, params string[] additionalProperties)
        {
            if (object.Equals(property, newValue))
                return false;

            property = newValue;

            if (PropertyChanged != null)
            {
                var changedNames = (string.IsNullOrWhiteSpace(propertyName) ? new string[0] : new string[] { propertyName })
                    .Concat(additionalProperties ?? new string[0]);

                foreach (string changedName in changedNames)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(changedName));
                }
            }

            return true;
        }
    }
}
