/*
 * Page part that points at another page either by id or by name, chosen through Specify, plus a
 * message and minimum width for when the page is not found, and a CSS class. PageId is keyed on
 * the PageName value of Specify and PageName on the PageId value, and both use the label Page in
 * the same group. For usage tracking, GetElementUsages looks at PageId alone.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Controls;
using TorveNor.Design;

namespace Welnotec.Components.Page
{
    public class PageViewerPart : SilverPart, IElementLinkProvider
    {
        /// <summary>
        /// pageId starts null; pageInput keeps the enum's default until Specify is set.
        /// </summary>
        private string pageId = null;
        private PageInput pageInput;
        private string pageName;
        private string pageNotFoundMessage;

        [WritableValue]
        [PropertyClassification(1, "Page", "Page Settings")]
        [ElementRegistrationPickerEditor(ElementType.Page)]
        [PropertyHiddenByValue("Specify", PageInput.PageName, true)]
        public string PageId
        {
            get
            {
                return this.pageId;
            }
            set
            {
                this.pageId = value;
                base.OnPropertyChanged("PageId");
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Specify", "Page Settings")]
        public PageInput Specify
        {
            get
            {
                return this.pageInput;
            }
            set
            {
                this.pageInput = value;
                base.OnPropertyChanged("Specify");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Page", "Page Settings")]
        [PropertyHiddenByValue("Specify", PageInput.PageId, true)]
        public string PageName
        {
            get
            {
                return this.pageName;
            }
            set
            {
                this.pageName = value;
                base.OnPropertyChanged("PageName");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Page Not Found Message", "Page Settings")]
        public string PageNotFoundMessage
        {
            get
            {
                return this.pageNotFoundMessage;
            }
            set
            {
                this.pageNotFoundMessage = value;
                OnPropertyChanged("PageNotFoundMessage");
            }
        }

        /// <summary>
        /// Auto-property, so setting it raises no change notification, unlike the other page
        /// settings.
        /// </summary>
        [WritableValue]
        [PropertyClassification(4, "Message Minimum Width", "Page Settings")]
        public int MessageMinimumWidth { get; set; }

        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public TorveNor.Design.ElementUsageData[] GetElementUsages()
        {
            // Only a non-blank PageId yields a usage: an id of "p1" gives one entry with the Page
            // role, while null, empty or whitespace gives null even when a PageName is set.
            if (!string.IsNullOrWhiteSpace(PageId))
                return new TorveNor.Design.ElementUsageData[] {
                    new TorveNor.Design.ElementUsageData() {
                        ToEntityId = this.PageId, Role=ElementUsageRole.Page
                        }
                    };
            // Callers get null, not an empty array, when there is no id.
            return null;
        }
    }
}
