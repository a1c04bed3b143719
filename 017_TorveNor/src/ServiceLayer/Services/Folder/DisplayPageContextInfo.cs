/*
 * Collects a title, a source page and a set of platforms, then adds a page to FolderId that shows
 * the chosen page on those platforms. The attributes drive the editor form. Name, PageId and
 * DisplayTypes are ordered fields in one group. AllPlatforms and FolderId stay hidden.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Form model for showing an existing page in a folder.
    /// </summary>
    [DataContract]
    public class DisplayPageContextInfo
    {
        /// <summary>
        /// Starts with only the Silverlight action type name, so that one platform is pre-selected
        /// until the user changes the list.
        /// </summary>
        private string[] displayTypes = new string[] { EntityActionType.Silverlight.ToString() };

        public string ContextId { get; private set; }

        public DisplayPageContextInfo(string contextId, string folderId)
        {
            this.ContextId = contextId;
            this.FolderId = folderId;
        }

        [DataMember, PropertyClassification(0, "Title", new string[] { "Display Existing Page" }), RequiredProperty("Title is required")]
        public string Name { get; set; }

        [DataMember, PropertyClassification(1, "Page", new string[] { "Display Existing Page" }), ElementRegistrationPickerEditor(ElementType.Page), RequiredProperty("Page is required")]
        public string PageId { get; set; }

        [PropertyHidden]
        public string[] AllPlatforms
        {
            get
            {
                // Queried again on every read. The CheckboxListEditor on DisplayTypes names this
                // property as its source of choices.
                return PageService.GetAllPlatforms();
            }
        }

        [DataMember, PropertyClassification(2, "Display On Platforms", new string[] { "Display Existing Page" }), CheckboxListEditor("AllPlatforms")]
        public string[] DisplayTypes
        {
            get
            {
                return displayTypes;
            }
            set
            {
                displayTypes = value;
            }
        }

        [PropertyHidden]
        public string FolderId { get; set; }

        /// <summary>
        /// Adds a page to the folder that shows the chosen existing page.
        /// </summary>
        public void DisplayExistingPage()
        {
            // Uses the current request's user context. The target folder is whatever FolderId
            // holds, set by the constructor or the setter.
            new PageService().CreatePageForPlatforms(Utilities.UserContextHolder.GetCurrent(), FolderId, Name, PageId, 0, DisplayTypes);
        }
    }
}
