/*
 * Adds a required button caption to the shared action fields; the caption starts as "Execute
 * Action" and notifies on every assignment, with no equality check.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;
using System.Web;

namespace Welnotec.Components.Page.ActionButtons
{
    public class RunActionButtonPart : BaseRunActionPart
    {
        private string text = "Execute Action";
        [WritableValue]
        [RequiredProperty("Text can not be null")]
        [PropertyClassification(4, "Button Text", "Common Properties")]
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }
    }
}
