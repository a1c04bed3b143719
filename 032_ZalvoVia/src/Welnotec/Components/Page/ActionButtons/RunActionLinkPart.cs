/*
 * Extends the shared action part with two rich-text link captions. The active one defaults to
 * "Execute Action", and the one for when the action is not found defaults to "Action Not Found".
 * Only the first is marked required.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Web;

namespace Welnotec.Components.Page.ActionButtons
{
    public class RunActionLinkPart : BaseRunActionPart
    {
        private string text = "Execute Action";
        [WritableValue]
        [RequiredProperty("Text can not be null")]
        [PropertyClassification(4, "Link Text", "Common Properties")]
        [RichTextInputEditor(true)]
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }
        /// <summary>
        /// Like Text, this setter notifies even when the value is unchanged.
        /// </summary>
        private string disText = "Action Not Found";
        [WritableValue]
        [PropertyClassification(5, "Action Not Found Link Text", "Common Properties")]
        [RichTextInputEditor(true)]
        public string DisabledText
        {
            get { return disText; }
            set
            {
                disText = value;
                OnPropertyChanged("DisabledText");
            }
        }
    }

}
