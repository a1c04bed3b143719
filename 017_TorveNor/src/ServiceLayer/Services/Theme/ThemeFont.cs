/*
 * Serializable style records kept in configuration storage. ThemeFont holds a named font's face,
 * size, bold and italic flags and stretch. ThemeLabel extends it with size, visibility, opacity,
 * cursor, colour, line height, text and alignment settings. All values are plain properties with
 * no validation.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Theme
{
    /// <summary>
    /// KnownType lets DataContractSerializer accept a ThemeLabel wherever a ThemeFont is declared,
    /// so a label keeps its extra fields when serialized through a font-typed member.
    /// </summary>
    [DataContract]
    [Writable]
    [KnownType(typeof(ThemeLabel))]
    public class ThemeFont
    {
        [DataMember]
        [WritableValue]
        public string Name { get; set; }
        [DataMember]
        [WritableValue]
        public string FontName { get; set; }
        [DataMember]
        [WritableValue]
        public Int32 Size { get; set; }
        [DataMember]
        [WritableValue]
        public bool Bold { get; set; }
        [DataMember]
        [WritableValue]
        public bool Italic { get; set; }
        /// <summary>
        /// Stretch is a free string, and so are the label's visibility, cursor, colour, wrapping,
        /// trimming and alignment settings; nothing here checks them against allowed names.
        /// </summary>
        [DataMember]
        [WritableValue]
        public String Stretch { get; set; }
    }

    [DataContract]
    [Writable]
    public class ThemeLabel : ThemeFont
    {
        [DataMember]
        [WritableValue]
        public double Width { get; set; }
        [DataMember]
        [WritableValue]
        public double Height { get; set; }
        [DataMember]
        [WritableValue]
        public String Visibility { get; set; }
        [DataMember]
        [WritableValue]
        public double Opacity { get; set; }
        [DataMember]
        [WritableValue]
        public String Cursor { get; set; }
        [DataMember]
        [WritableValue]
        public String Foreground { get; set; }
        [DataMember]
        [WritableValue]
        public double LineHeight { get; set; }
        [DataMember]
        [WritableValue]
        public String Text { get; set; }
        [DataMember]
        [WritableValue]
        public bool Underlined { get; set; }
        [DataMember]
        [WritableValue]
        public String TextWrapping { get; set; }
        [DataMember]
        [WritableValue]
        public String TextAlignment { get; set; }
        [DataMember]
        [WritableValue]
        public String TextTrimming { get; set; }
        [DataMember]
        [WritableValue]
        public String VerticalAlignment { get; set; }
        [DataMember]
        [WritableValue]
        public String HorizontalAlignment { get; set; }
    }
}
