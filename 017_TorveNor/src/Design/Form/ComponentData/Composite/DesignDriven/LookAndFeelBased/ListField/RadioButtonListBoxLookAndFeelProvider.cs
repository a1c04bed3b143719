/*
 * Radio button list look and feel that adds one horizontal layout flag, sent to the client, to the
 * base list settings.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.ListField
{
    [Writable]
    [ClientOptionProvider]
    public class RadioButtonListBoxLookAndFeelProvider : BaseListLookAndFeelProvider
    {
        public const string NAME = "Radio Button List";
        private bool isHorizontal;

        public RadioButtonListBoxLookAndFeelProvider()
            : base()
        { }

        /// <summary>
        /// The owning component id is passed to the base here.
        /// </summary>
        public RadioButtonListBoxLookAndFeelProvider(string owningComponentId)
            : base(owningComponentId)
        { }

        [ClientOption]
        [PropertyClassification(3, "Is Horizontal", new String[] { "Look And Feel" })]
        [WritableValue]
        public bool IsHorizontal
        {
            get
            {
                return isHorizontal;
            }
            set
            {
                // Starts false. The setter notifies on every assignment, even when the value is
                // unchanged.
                isHorizontal = value;
                base.OnPropertyChanged(nameof(IsHorizontal));
            }
        }
    }
}
