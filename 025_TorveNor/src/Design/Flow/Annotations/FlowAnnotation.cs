/*
 * Abstract base for annotations placed on a flow. Each instance starts with a freshly generated
 * string id and the default name "Annotation", and both are stored through the WritableValue
 * fields and the DataContract members. Setters raise PropertyChanged only when a value actually
 * changes. Derived types must place themselves from a rectangle through SetBounds, and their
 * setters raise events through OnPropertyChanged or ChangeProperty. The KnownType list lets the
 * data contract serializer round-trip the three derived annotation types when they are held as the
 * base type.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
	[Writable]
	[DataContract]
    [KnownType(typeof(ArrowAnnotation))]
    [KnownType(typeof(RectangleAnnotation))]
    [KnownType(typeof(ImageAnnotation))]
    public abstract class FlowAnnotation : INotifyPropertyChanged, IFlowEntity
    {
        /// <summary>
        /// Derived types set their position and size from a rectangle; ImageAnnotation, for
        /// example, also accepts a negative width or height and normalises it.
        /// </summary>
        public abstract void SetBounds(double x, double y, double width, double height);

        [WritableValue]
		private string id = Guid.NewGuid().ToString();

        [WritableValue]
		private string name = "Annotation";

        #region IFlowEntity Members

        [PropertyHidden()]
        [DataMember]
        public string Id
        {
            get { return id; }
            set
            {
                if (id == value) return;
                id = value;
                OnPropertyChanged("Id");
            }
        }

        [PropertyClassification(0, "Name", "General Information")]
        [DataMember]
        public string Name
        {
            get { return name; }
            set
            {
                if (name == value) return;
                name = value;
                OnPropertyChanged("Name");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false without raising anything when Object.Equals finds the values equal, nulls
        /// included. Otherwise it assigns the value and raises one event per name: propertyName
        /// first, skipped if it is null or whitespace, then each additional name in order.
        /// ChangeProperty(ref f, 5, "A", "B") with f at 3 raises A then B and returns true.
        /// </summary>
        protected bool ChangeProperty<T>(ref T property, T newValue, string propertyName = null, params string[] additionalProperties)
        {
            if (Object.Equals(property, newValue))
                return false;

            property = newValue;
            if (PropertyChanged != null)
            {
                foreach (string prop in (string.IsNullOrWhiteSpace(propertyName) ? new string[0] : new string[] { propertyName }).Concat(additionalProperties ?? new string[0]))
                {
                    // The event is read again on each pass, so a handler that removes the last
                    // subscriber stops the remaining notifications.
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(prop));
                }
            }
            return true;
        }

        #endregion
    }
}
