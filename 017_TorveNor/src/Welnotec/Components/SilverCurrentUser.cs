/*
 * Defines a display-only component that shows the current user. It is sized 150 by 25 by default
 * and gets a new GUID component id on every construction. Its font attributes can defer to the
 * form font: the getter passes the UseFormFont flag and the stored attributes by reference to
 * GetLabelAttributes. The flag's setter raises change notices for both properties, so the font
 * editor, which is hidden while the flag is true, refreshes. Tab order is hidden, and key triggers
 * and tab respect are fixed off.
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
    public class SilverCurrentUser : ContentBase<object>
    {
        public SilverCurrentUser()
        {
            Initialize();
        }

        private void Initialize()
        {
            this.ComponentId = System.Guid.NewGuid().ToString();
            this.ComponentName = "Current User";
            RequestedWidth = 150;
            RequestedHeight = 25;
            // Pre-filled so the getter starts from non-null attributes before any are assigned.
            userFontAttributes = new LabelAttributes();
        }

        bool useFormFont;
        LabelAttributes userFontAttributes;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "User Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes UserFontAttributes
        {
            get
            {
                return GetLabelAttributes(useFormFont, ref userFontAttributes);
            }
            set
            {
                // Null becomes a new default instance instead of being stored, so the backing
                // field stays non-null after a set.
                if (value == null)
                    userFontAttributes = new LabelAttributes();
                else
                    userFontAttributes = value;

                OnPropertyChanged("UserFontAttributes");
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
                // UserFontAttributes is passed as an extra name so ChangeProperty announces it
                // too, because that getter's result depends on this flag.
                this.ChangeProperty(ref useFormFont, value, nameof(UseFormFont), nameof(UserFontAttributes));
            }
        }

        [PropertyHidden]
        public override int TabOrder { get; set; }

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
