/*
 * Keyboard shortcut made of three modifier flags and a key name, marked writable and serializable
 * as a data contract. Each setter returns early when the value is unchanged, so PropertyChanged
 * fires only on a real change and carries the property's name as a literal string. The
 * classification attributes give an order number and a group: the modifiers are ordered 10, 20 and
 * 30 under "Modifiers", while the key sits at 10 under its own "Shortcut" group.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design
{
    [Writable]
    [DataContract]
    public sealed class ShortcutInfo : INotifyPropertyChanged
    {
        private bool control = false;

        [WritableValue]
        [DataMember]
        [TorveNor.Design.Properties.PropertyClassification(10, "Control", new string[] { "Modifiers" })]
        public bool Control
        {
            get { return control; }
            set
            {
                if (control == value)
                    return;
                control = value;
                this.OnPropertyChanged("Control");
            }
        }

        private bool alt = false;

        [WritableValue]
        [DataMember]
        [TorveNor.Design.Properties.PropertyClassification(20, "Alt", new string[] { "Modifiers" })]
        public bool Alt
        {
            get { return alt; }
            set
            {
                if (alt == value)
                    return;
                alt = value;
                this.OnPropertyChanged("Alt");
            }
        }

        private bool shift = false;

        [WritableValue]
        [DataMember]
        [TorveNor.Design.Properties.PropertyClassification(30, "Shift", new string[] { "Modifiers" })]
        public bool Shift
        {
            get { return shift; }
            set
            {
                if (shift == value)
                    return;
                shift = value;
                this.OnPropertyChanged("Shift");
            }
        }

        /// <summary>
        /// Field initializers like this one do not run when DataContractSerializer creates an
        /// instance, so a deserialized object that lacks KeyName holds null rather than an empty
        /// string.
        /// </summary>
        private string keyName = string.Empty;

        [WritableValue]
        [DataMember]
        [TorveNor.Design.Properties.PropertyClassification(10, "Key", new string[] { "Shortcut" })]
        public string KeyName
        {
            get { return keyName; }
            set
            {
                // String == compares text, so assigning an equal but distinct string instance
                // raises no event.
                if (keyName == value)
                    return;
                keyName = value;
                this.OnPropertyChanged("KeyName");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, and the notification is skipped.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
