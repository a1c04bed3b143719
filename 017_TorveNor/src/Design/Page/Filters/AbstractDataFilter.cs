using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Base for the filters a page shows for its data: a named filter of one kind whose value the
    /// user can change; each change of the value is announced.
    /// </summary>
    [DataContract]
    [Writable]
    public abstract class AbstractDataFilter : IDataFilter, INotifyPropertyChanged
    {
        protected AbstractDataFilter(DataAwareFilterType filterType)
        {
            this.FilterType = filterType;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        [WritableValue]
        public DataAwareFilterType FilterType { get; set; }

        [DataMember]
        [WritableValue]
        public string Name { get; set; }

        [DataMember]
        [WritableValue]
        public bool UserModified { get; set; }

        public abstract IDataFilterValue Value { get; set; }

        public abstract PropertyEditorAttribute GetEditorAttribute();

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
