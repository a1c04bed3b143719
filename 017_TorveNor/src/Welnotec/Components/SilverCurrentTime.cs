/*
 * Defines a display-only component that shows the current time. Its font can follow the form font,
 * it takes an optional CSS class, and tabbing and key triggers are hidden and forced off. Each
 * construction assigns a fresh GUID as the component id and a default size of 120 by 25. Setting
 * UseFormFont also raises a change for TextFont, because the font getter passes that flag to
 * GetLabelAttributes.
 */
using System;
using System.ComponentModel.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow;
using NorbeTix.UI.Utilities;


namespace Welnotec.Components
{
	public class SilverCurrentTime : ContentBase<object>
	{
		
		public SilverCurrentTime()
		{
			Initialize();
		}

		private void Initialize()
		{
			this.ComponentId = System.Guid.NewGuid().ToString();
			this.ComponentName = "Current Time";
            RequestedWidth = 120;
            RequestedHeight = 25;
            // Starts with non-null attributes, so the getter has something to hand to
            // GetLabelAttributes before any font is assigned.
            timeFont = new LabelAttributes();
		}

        bool useFormFont;
        LabelAttributes timeFont;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20,"Time Font Attributes", new string[]{"View"})]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                return GetLabelAttributes(useFormFont, ref timeFont);
            }
            set
            {
                // A null assignment is replaced by fresh default attributes, so the backing field
                // stays non-null after any set.
                if(value == null)
                 timeFont = new LabelAttributes();
                else
                 this.timeFont = value;
                
                OnPropertyChanged("TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                this.ChangeProperty(ref useFormFont, value, nameof(UseFormFont), nameof(TextFont));
            }
        }

        [PropertyHidden]
        public override int TabOrder { get; set; }

        /// <summary>
        /// ShowKeyTriggers and RespectTabbing are read-only overrides fixed at false, and both are
        /// hidden from the property grid.
        /// </summary>
        [PropertyHidden]
        public override bool ShowKeyTriggers
        {
            get { return false; }
        }

        [PropertyHidden]
        public override bool RespectTabbing
        {
            get { return false; }
        }

        private string cssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
    }
}
