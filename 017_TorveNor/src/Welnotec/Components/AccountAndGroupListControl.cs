using System.ComponentModel;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Assignments;
using Newtonsoft.Json;
using Welnotec.Editors.Attributes;

namespace Welnotec.Components
{
    /// <summary>
    /// It is the UI component for account group list. Form stores this data as form property. At user screen, you can select account group list. This component lists the available account group. At user screen, you can select one of the account group. 
    /// </summary>
    public class AccountAndGroupListControl : DataContentBase<object, AccountAndGroupList>
    {
        private AccountGroupListFilter filterAccountGroupList;

        protected override AccountAndGroupList GetValue()
        {
            // A hard cast; a ValueObject of another type throws InvalidCastException.
            return (AccountAndGroupList) ValueObject;
        }

        protected override bool SetValue(AccountAndGroupList value)
        {
            var changed = !Equals(ValueObject, value);
            ValueObject = value;
            // Stores the value and tells the caller whether it changed.
            return changed;
        }
        
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Account and group list", "Data")]
        [PropertyHiddenByValue("StaticInput", true)]
        public override AccountAndGroupList DefaultValue
        {
            get => base.DefaultValue;
            set
            {
                // The change is raised after every set, even when the value is the same.
                base.DefaultValue = value;
                OnPropertyChanged("DefaultValue");
            }
        }
        
        [ClientOption]
        [WritableValue]
        [PropertyClassification(new[] { "Data" }, "Show results for", 1)]
        public AccountGroupListFilter FilterAccountGroupList
        {
            get { return filterAccountGroupList; }
            set
            {
                // No equality check, so setting the same filter still raises a change.
                filterAccountGroupList = value;
                this.OnPropertyChanged("FilterAccountGroupList");
            }
        }
        
        /// <summary>
        /// Restricts the listed entries to accounts, groups or both; the Description text is the
        /// label shown for the value.
        /// </summary>
        public enum AccountGroupListFilter { All, [Description("Only Accounts")] OnlyAccounts, [Description("Only Groups")] OnlyGroups }
        
    }
}
