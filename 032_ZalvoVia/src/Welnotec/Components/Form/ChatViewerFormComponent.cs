/*
 * A form component that shows a chat, identified either by a fixed chat id or by incoming data
 * that carries the id. StaticInput chooses between them. When it is false, InputData declares one
 * string input named ChatIdVariableName. When it is true, the designer uses StaticChatId, and
 * GetElementUsages reports any non-blank StaticChatId as a folder usage. ConsumeData has an empty
 * body, so incoming values are not stored by this class.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using TorveNor.Design;

namespace Welnotec.Components.Form
{
    [Writable]
    public class ChatViewerFormComponent : ContentBase<object>, ISilverFormDataConsumer, TorveNor.Design.IElementLinkProvider
    {
        private string chatIdVariableName;
        private string staticChatId;
        private bool staticInput;
        private string cssClass;

        [PropertyClassification(2, "Chat Id Data Name", new string[] { "Chat" })]
        [PropertyHiddenByValue("StaticInput", true, true)]
        [WritableValue]
        public string ChatIdVariableName
        {
            // While the field is null, the name is derived from DataName: a DataName of Support
            // gives SupportId. The setter stores null as an empty string, and once that is stored
            // the getter returns it instead of the derived name.
            get { return chatIdVariableName ?? DataName + "Id";  }
            set
            {
                chatIdVariableName = value ?? string.Empty;
                OnPropertyChanged("ChatIdVariableName");
            }
        }
        
        [PropertyClassification(3, "Chat Id", new string[] { "Chat" })]
        [PropertyHiddenByValue("StaticInput", true)]
        [WritableValue]
        [FolderPickerEditor("TorveNor.ServiceLayer.Services.Chat.ChatData", null, "Chat")]
        public string StaticChatId
        {
            get { return staticChatId; }
            set
            {               
                staticChatId = value;
                OnPropertyChanged("StaticChatId");
            }
        }
        
        [PropertyClassification(1, "Static Input", new string[] { "Chat" })]
        [WritableValue]
        public bool StaticInput
        {
            get { return staticInput; }
            set
            {
                staticInput = value;
                OnPropertyChanged("StaticInput");
            }
        }

        [WritableValue()]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // StaticInput is not checked here. With no usable id, null is returned rather than an
            // empty array.
            if (!String.IsNullOrWhiteSpace(StaticChatId))
                return new[] { new ElementUsageData() { ToEntityId = StaticChatId, Role = ElementUsageRole.Folder } };
            else
                return null;
        }

        public object ConsumeDataReturnValue { get; set; }

        public void ConsumeData(IDictionary<string, object> data)
        {
        }

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptionCollection = new List<DataDescription>();
                // Reads the field directly; the input is declared only when the id is not static.
                if (!staticInput)
                {
                    
                        dataDescriptionCollection.Add(new DataDescription((QuameVex)typeof(string), this.ChatIdVariableName, false,false,false));
                    
                }
                // An empty list is returned as null, not as an empty array.
                return dataDescriptionCollection.Count > 0 ? dataDescriptionCollection.ToArray() : null;
            }
        }
    }
}
