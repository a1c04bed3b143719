/*
 * Serializable, config-writable description of a named gradient: its gradient type, a base colour,
 * start and end points held as strings, and an array of breaks.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Theme
{
    [DataContract]
    [Writable]
    public class ThemeGradient
    {
        [DataMember]
        [WritableValue]
        public string Name { get; set; }
        [DataMember]
        [WritableValue]
        public ThemeGradientType GradientType { get; set; }

        [DataMember]
        [WritableValue]
        public string Color { get; set; }
        [DataMember]
        [WritableValue]
        public string StartPoint { get; set; }
        [DataMember]
        [WritableValue]
        public string EndPoint { get; set; }
        /// <summary>
        /// Each break pairs an offset with a colour. Nothing here initialises the array, so it can
        /// be null.
        /// </summary>
        [DataMember]
        [WritableValue]
        public ThemeGradientBreak[] Gradients { get; set; }
    }

    [DataContract]
    [Writable]
    public class ThemeGradientBreak
    {
        [DataMember]
        [WritableValue]
        public double Offset{ get; set; }
        [DataMember]
        [WritableValue]
        public string Color { get; set; }
    }
}
