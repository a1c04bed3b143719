/*
 * Holds the id of a user control chosen in a picker and keeps a readable name beside it. Only
 * FormId is a DataMember for DataContract serialization. Setting FormId triggers a lookup of that
 * element in the current user context, which fills FormName. ToString shows the name, or the raw
 * id when there is no name.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using Welnotec.Components;
using System.ComponentModel;
using System.Runtime.Serialization;


namespace Welnotec.Components
{
    [Writable]
    [DataContract]
    public class UserControlIdWrapper : INotifyPropertyChanged
    {
        private string formId;
        [WritableValue]
        [DataMember]
        [PropertyClassification(1, "Source", new[] { "Common Properties" })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.UserControl }, DefaultName = "User Control List", BehaviorTypeName = "TorveNor.ComponentData.UserDefinedFormBehavior")]
        public string FormId
        {
            get
            {
                return formId;
            }
            set
            {
                formId = value;
                OnPropertyChanged("FormId");
            }
        }

        private string formName;
        [PropertyHidden]
        public string FormName
        {
            get
            {
                return formName;
            }
            set
            {
                formName = value;
                OnPropertyChanged("FormName");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(FormId))
            {
                // Runs before FormId's own notification, so listeners see FormName change first.
                // If the lookup returns null, `?.` makes FormName null. The nested call for
                // FormName does not repeat this lookup because only FormId triggers it.
                FormName = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), FormId, false)?.Name;
            }

            if (PropertyChanged != null)
            {
                // Listeners get the name of the property that changed, which is "FormName" first
                // and then "FormId" when FormId is set.
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(FormName))
            {
                // Used when no name was resolved; FormId "abc" gives "UserControl[abc]".
                return $"UserControl[{FormId}]";
            }
            return FormName;
        }
    }
}
