/*
 * Holds one override entry for an action button: the original category and action name that
 * identify it, plus an optional set of replacement display values. Every property setter compares
 * the new value with the stored one and returns early when they are equal, so PropertyChanged
 * fires only for real changes and carries the property name as a string literal. Attributes place
 * each property in a category with a numeric order. The replacement display properties are tagged
 * with PropertyHiddenByValue on OverrideDisplayInfo, and OverridedCategory is also tied to
 * ShowInCategory. ToString uses the overridden name when there is one and otherwise falls back to
 * the original category and name.
 */
using System;

using System.ComponentModel;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Components.Page
{
    [Writable]
    [CategoryClassification(10, new string[] {"Specify Action"})]
    [CategoryClassification(20, new string[] {"Display Information"})]
    public sealed class ActionButtonOverride : INotifyPropertyChanged
    {
        // Both identity strings start empty rather than null, so a fresh instance's ToString
        // returns just "." when nothing has been set.
        private string originalCategory = string.Empty;
        private string originalActionName = string.Empty;
        private bool overrideDisplayInfo = false;
        private int overridedSortIndex = 0;
        private bool showInCategory = false;
        private string overridedCategory = string.Empty;
        private string overridedActionName = string.Empty;
        // The replacement display values keep what was stored even while OverrideDisplayInfo is
        // false, because nothing here clears them when that flag changes.
        private ActionButtonOverrideType overridedType = ActionButtonOverrideType.Default;
        
        [WritableValue]
        [PropertyClassification(10, "Category", new string[] {"Common Properties"})]
        public string OriginalCategory
        {
            get
            {
                return originalCategory;
            }

            set
            {
                // String equality compares by value, so setting the same text again raises no
                // event, but assigning null over an empty string counts as a change.
                if (originalCategory == value) return;

                originalCategory = value;
                // The literal must match the property name exactly. A rename that misses it leaves
                // listeners watching a name that no longer fires.
                OnPropertyChanged("OriginalCategory");
            }
        }
        
        [WritableValue]
        [PropertyClassification(20, "Action name", new string[] {"Common Properties"})]
        public string OriginalActionName
        {
            get
            {
                return originalActionName;
            }

            set
            {
                if (originalActionName == value) return;

                originalActionName = value;
                OnPropertyChanged("OriginalActionName");
            }
        }

        [WritableValue]
        [PropertyClassification(110, "Override display info", new string[] {"View"})]
        public bool OverrideDisplayInfo
        {
            get
            {
                return overrideDisplayInfo;
            }

            set
            {
                if (overrideDisplayInfo == value) return;

                overrideDisplayInfo = value;
                OnPropertyChanged("OverrideDisplayInfo");
            }
        }
        
        [WritableValue]
        [PropertyClassification(120, "Display type", new string[] {"View"})]
        [PropertyHiddenByValue("OverrideDisplayInfo", false, true)]
        public ActionButtonOverrideType OverridedType
        {
            get
            {
                return overridedType;
            }

            set
            {
                if (overridedType == value) return;

                overridedType = value;
                OnPropertyChanged("OverridedType");
            }
        }

        [WritableValue]
        [PropertyClassification(125, "Sort index", new string[] {"View"})]
        [PropertyHiddenByValue("OverrideDisplayInfo", false, true)]
        public int OverridedSortIndex
        {
            get
            {
                return overridedSortIndex;
            }

            set
            {
                if (overridedSortIndex == value) return;

                overridedSortIndex = value;
                OnPropertyChanged("OverridedSortIndex");
            }
        }

        [WritableValue]
        [PropertyClassification(130, "Action name", new string[] {"View"})]
        [PropertyHiddenByValue("OverrideDisplayInfo", false, true)]
        public string OverridedActionName
        {
            get
            {
                return overridedActionName;
            }

            set
            {
                if (overridedActionName == value) return;

                overridedActionName = value;
                OnPropertyChanged("OverridedActionName");
            }
        }

        [WritableValue]
        [PropertyClassification(140, "Show in category", new string[] {"View"})]
        [PropertyHiddenByValue("OverrideDisplayInfo", false, true)]
        public bool ShowInCategory
        {
            get
            {
                return showInCategory;
            }

            set
            {
                if (showInCategory == value) return;

                showInCategory = value;
                OnPropertyChanged("ShowInCategory");
            }
        }
        
        [WritableValue]
        [PropertyClassification(150, "Category name", new string[] {"View"})]
        [PropertyHiddenByValue("OverrideDisplayInfo", false, true)]
        [PropertyHiddenByValue("ShowInCategory", false, true)]
        public string OverridedCategory
        {
            get
            {
                return overridedCategory;
            }

            set
            {
                if (overridedCategory == value) return;

                overridedCategory = value;
                OnPropertyChanged("OverridedCategory");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
  
        // Raises PropertyChanged for the given name; when there are no subscribers the call does
        // nothing.
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        
        // Example: OverridedActionName "Archive" returns "Archive" whatever the originals are.
        // With it null or empty and originals "Docs" and "Upload", the result is "Docs.Upload".
        // The overridden name wins even when OverrideDisplayInfo is false, because only its
        // emptiness is checked.
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(OverridedActionName))
            {
                return OverridedActionName;
            }

            return OriginalCategory + "." + OriginalActionName;
        }
    }
}
