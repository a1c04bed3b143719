/*
 * Holds the designer settings of a form component tied to a chat id, which comes either from a
 * fixed value picked in the designer or from form data under a configurable name. StaticInput
 * selects the mode. When it is false, InputData asks the form for one string item named by
 * ChatIdVariableName. GetElementUsages reports StaticChatId as a folder link whenever it has text.
 * ConsumeData is empty, so incoming data is not kept by this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor;
using TorveNor.Design;

namespace Welnotec.Components.Form
{
    [Writable]
    public class ChatViewerFormComponent : ContentBase<object>, ISilverFormDataConsumer, IElementLinkProvider
    {
        private string chatIdVariableName;
        private string staticChatId;
        private bool staticInput;
        private string cssClass;

        public void ConsumeData(IDictionary<string, object> data)
        {
        }
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> toReturn = new List<DataDescription>();

                // Only the non-static mode requests data, and it asks for exactly one string item
                // named by ChatIdVariableName.
                if (!StaticInput)
                {
                    toReturn.Add(new DataDescription((QuameVex)typeof(string),
                        ChatIdVariableName, false, false, false));
                }

                // Returns null rather than an empty array when nothing is requested, as happens
                // whenever StaticInput is true.
                if (toReturn.Count > 0)
                    return toReturn.ToArray();
                
                return null;
            }
        }
        
        [PropertyClassification(2, "Chat Id Data Name", "Chat")]
        [PropertyHiddenByValue("StaticInput", true, true)]
        [WritableValue]
        public string ChatIdVariableName
        {
            // Falls back to DataName plus "Id" while the field is null; for example, DataName
            // "Chat" gives "ChatId". Setting null stores an empty string instead, and ?? does not
            // replace that, so the getter then returns "".
            get => chatIdVariableName ?? DataName + "Id";
            set
            {
                chatIdVariableName = value ?? string.Empty;
                OnPropertyChanged("ChatIdVariableName");
            }
        }

        [PropertyClassification(3, "Chat Id", "Chat")]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [FolderPickerEditor("TorveNor.ServiceLayer.Services.Chat.ChatData", null, "Chat", PickerFolderVisibility.Visible)]
        public string StaticChatId
        {
            get => staticChatId;
            set
            {
                staticChatId = value;
                OnPropertyChanged("StaticChatId");
            }
        }

        [PropertyClassification(1, "Static Input", "Chat")]
        [WritableValue]
        public bool StaticInput
        {
            get => staticInput;
            set
            {
                staticInput = value;
                OnPropertyChanged("StaticInput");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Checks only StaticChatId and not StaticInput, so a stored id is reported even in
            // non-static mode; blank or whitespace text yields null, not an empty array.
            return !string.IsNullOrWhiteSpace(StaticChatId) ? new ElementUsageData[]
            {
                new ElementUsageData()
                {
                    ToEntityId = StaticChatId,
                    Role = ElementUsageRole.Folder
                }
            } : null;
        }
    }
}
