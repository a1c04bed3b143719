/*
 * Describes a named theme gradient as data contracts. ThemeGradient gives the gradient type, a
 * color, start and end points as text, and an array of ThemeGradientBreak stops, each pairing an
 * offset with a color.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Theme
{
    [Writable]
    [DataContract]
    public  class ThemeGradient
    {
        [WritableValue]
        [DataMember]
        public string Name { get; set; }
        [WritableValue]
        [DataMember]
        public ThemeGradientType GradientType { get; set; }
        [WritableValue]
        [DataMember]
        public string Color { get; set; }
        [WritableValue]
        [DataMember]
        public string StartPoint { get; set; }
        [WritableValue]
        [DataMember]
        public string EndPoint { get; set; }
        /// <summary>
        /// Stays null until assigned, and the breaks are kept in the order given, with no sorting
        /// by offset.
        /// </summary>
        [WritableValue]
        [DataMember]
        public ThemeGradientBreak[] Gradients { get; set; }
    }

    [Writable]
    [DataContract]
    public class ThemeGradientBreak
    {
        [WritableValue]
        [DataMember]
        public double Offset { get; set; }
        [WritableValue]
        [DataMember]
        public string Color { get; set; }
    }
}
