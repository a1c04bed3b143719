/*
 * Holds a flow swimlane's settings, serialized as a data contract, with property-window hints that
 * hide layout fields and group the editable ones under Settings. ReadComplete converts values held
 * in the obsolete HeaderStepId, StartPosition and EndPosition fields into SwimlaneId and Size, so
 * it has to run after reading for older data to carry over.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;


namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This may be stored in flow shape properties.  Use hints like [PropertyHidden] to avoid property windows.
    /// </summary>
    [DataContract]
    public sealed class FlowSwimlaneInfo
    {
        /// <summary>
        /// A new GUID by default, so each lane created in code gets a distinct id.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string SwimlaneId { get; set; } = Guid.NewGuid().ToString();
        [Obsolete]
        [DataMember]
        [PropertyHidden]
        public string HeaderStepId { get; set; }
        [Obsolete]
        [DataMember]
        [PropertyHidden]
        public int StartPosition { get; set; }
        [Obsolete]
        [DataMember]
        [PropertyHidden]
        public int EndPosition { get; set; }


        [DataMember]
        [ColorPickerEditor]
        [PropertyClassification( 20, "Background", "Settings" )]
        public string BackgroundColor { get; set; }

        [DataMember]
        [PropertyClassification( 10, "Header Label", "Settings" )]
        public string HeaderLabel { get; set; }


        // These are primarily used by the client code for drag and drop editing, and persisted from there

        [DataMember]
        [PropertyHidden]
        public int Offset { get; set; }
        [DataMember]
        [PropertyHidden]
        public int Index { get; set; }
        [DataMember]
        [PropertyClassification( 40, "Size", "Settings" )]
        public int Size { get; set; }
        [DataMember]
        [PropertyHidden]
        public int Length { get; set; }
        [DataMember]
        [PropertyHidden]
        public bool Deleted { get; set; }


        public void ReadComplete()
        {
            // Example: HeaderStepId "s1" with a blank SwimlaneId becomes SwimlaneId "s1_lane", and
            // HeaderStepId is cleared so the conversion does not repeat.
            if( !string.IsNullOrWhiteSpace( HeaderStepId ) && string.IsNullOrWhiteSpace( SwimlaneId ) )
            {
                SwimlaneId = HeaderStepId + "_lane";
                HeaderStepId = null;
            }

            // Example: StartPosition 120 and EndPosition 40 with Size 0 give Size 80, and both
            // positions are reset to 0; a nonzero Size is left unchanged.
            if( Size == 0 && EndPosition - StartPosition != 0 )
            {
                Size = Math.Abs( EndPosition - StartPosition );
                StartPosition = EndPosition = 0;
            }

            return;
        }


        /// <summary>
        /// Only used for debugging
        /// </summary>
        public override string ToString() => $"{Index}: {HeaderLabel ?? "[No Label]"} ({Size} px)";
    }
}
