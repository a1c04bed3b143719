/*
 * Holds the colour and border settings of a flow step shape as a serialisable subclass of
 * StandardShapeSettings. The three override flags are fixed at true and hidden from the property
 * editor. The colour and width properties are re-declared only to pass through to the base while
 * carrying editor classification attributes.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class FlowStepCustomShapeSettings : StandardShapeSettings
    {
        public FlowStepCustomShapeSettings()
            : base()
        {
            
        }

        /// <summary>
        /// The getter always returns true and the setter discards its value. Serialised data
        /// therefore always carries true, and a deserialised false has no effect.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool OverrideBackgroundColor
        {
            get { return true; }
            set { }
        }

        [DataMember]
        [PropertyHidden]
        public bool OverrideBorderColor
        {
            get { return true; }
            set { }
        }

        [DataMember]
        [PropertyHidden]
        public bool OverrideBorderWidth
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Passes straight through to the base property. The override exists to attach the editor
        /// classification, with ordering 10, 20 and 30 under "Settings".
        /// </summary>
        [DataMember]
        [PropertyClassification(10, "Background Color", "Settings")]
        public override DesignerColor BackgroundColor
        {
            get { return base.BackgroundColor; }
            set { base.BackgroundColor = value; }
        }

        [DataMember]
        [PropertyClassification(20, "Border Color", "Settings")]
        public override DesignerColor BorderColor
        {
            get { return base.BorderColor; }
            set { base.BorderColor = value; }
        }

        [DataMember]
        [PropertyClassification(30, "Background Border Width", "Settings")]
        public override int BorderWidth
        {
            get { return base.BorderWidth; }
            set { base.BorderWidth = value; }
        }

        /// <summary>
        /// Returns fixed text whatever the settings hold.
        /// </summary>
        public override string ToString()
        {
            return "Shape Settings";
        }

    }
}
