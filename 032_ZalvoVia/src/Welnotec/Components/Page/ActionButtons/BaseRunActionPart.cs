/*
 * Holds the action identification shared by the run-action parts: a required action name plus an
 * optional category and subcategory. Each value is kept in a backing field and announced through
 * OnPropertyChanged. The constructor gives every derived part the same default requested size.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;
using System.Web;

namespace Welnotec.Components.Page.ActionButtons
{
    [Writable]
    public abstract class BaseRunActionPart : SilverPart
    {
        private string actionName;
        [WritableValue]
        [RequiredProperty("Action name is required")]
        [PropertyClassification(0, "Action Name", "Action Information")]
        public string ActionName
        {
            get { return actionName; }
            set
            {
                // Returns early when the name is unchanged, so a repeated assignment raises no
                // change notification.
                if (actionName == value)
                    return;
                actionName = value;
                OnPropertyChanged("ActionName");
            }
        }

        private string actionCategory;
        [WritableValue]
        [PropertyClassification(1, "Category", "Action Information")]
        public string ActionCategory
        {
            get { return actionCategory; }
            set
            {
                // Category and subcategory have no equality check, so they notify on every
                // assignment, even when the value is the same.
                actionCategory = value;
                OnPropertyChanged("ActionCategory");
            }
        }

        private string actionSubCategory;
        [WritableValue]
        [PropertyClassification(2, "SubCategory", "Action Information")]
        public string ActionSubCategory
        {
            get { return actionSubCategory; }
            set
            {
                actionSubCategory = value;
                OnPropertyChanged("ActionSubCategory");
            }
        }

        public BaseRunActionPart()
        {
            RequestedHeight = 40;
            RequestedWidth = 150;
        }
    }

}
