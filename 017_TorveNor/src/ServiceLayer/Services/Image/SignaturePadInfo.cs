/*
 * Holds serializable signature-pad data as a JSON string and raw bytes. Only RawData raises
 * PropertyChanged; DataJSON is an auto-property and gives no notification.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Image
{
    [Writable]
    [DataContract]
    public class SignaturePadInfo : INotifyPropertyChanged
    {
        [WritableValue]
        [DataMember]
        public string DataJSON { get; set; }

        private Byte[] rawData;
        [WritableValue]
        [DataMember]
        public Byte[] RawData
        {
            get { return rawData; }
            set
            {
                // For arrays, == compares references, so a new array with identical contents still
                // raises a notification, while assigning the same array again does not.
                if (rawData == value)
                    return;

                rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
