/*
 * Stores the chat chosen in the designer's folder picker and reports it as a folder link. The id
 * is required and persisted. Changing it raises notifications, and GetElementUsages exposes the
 * link.
 */
namespace Welnotec.Components.Page.Chat
{
    using TorveNor.Design;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.ServiceLayer.Services.Chat;
    using NorbeTix.UI.Controls;
    using System.Windows;

    public class ChatPart : NorbeTix.UI.Controls.SilverPart, IElementLinkProvider
    {
        private string chatId;
        
        [WritableValue]
        [FolderPickerEditorAttribute("TorveNor.ServiceLayer.Services.Chat.ChatData", null, "Chat", PickerFolderVisibility.Visible)]
        [PropertyClassification(new string[] { "Chat" }, "Select Chat", 1)]
        [RequiredProperty("Chat is not selected")]
        public string ChatId
        {
            get { return chatId; }
            set
            {
                chatId = value;
                OnPropertyChanged("ChatId");
                OnPropertyChanged("IsChatSelected");
            }
        }
        /// <summary>
        /// Returns null for a blank id; otherwise it returns one usage with the Folder role.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            return string.IsNullOrWhiteSpace(ChatId) ? null : new[] {new ElementUsageData {ToEntityId = ChatId, Role = ElementUsageRole.Folder}};
        }
    }
}
