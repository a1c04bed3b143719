/*
 * Holds the default settings for seven flow shapes: circle, diamond, square and four triangle
 * directions. The class is serialized as a data contract, and each shape is shown as an embedded
 * editor under one "Default Shape Settings" heading. The constructor gives every
 * StandardShapeSettings property its own fresh instance, so a newly built object never starts with
 * a null shape.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Linq;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public sealed class FlowShapeSettings
    {
        #region Constructors

        /// <summary>
        /// DataContractSerializer does not run constructors when it deserializes. A shape missing
        /// from the stored data can therefore come back null even though a constructed object never
        /// has one.
        /// </summary>
        public FlowShapeSettings()
        {
            // Instance, Public and DeclaredOnly together limit the reflection to properties
            // written in this class. A StandardShapeSettings property added here is initialized
            // with no change to the constructor.
            foreach (var property in GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly).Where(p => p.PropertyType == typeof(StandardShapeSettings)))
            {
                property.SetValue(this, new StandardShapeSettings());
            }
        } 
        #endregion

        #region Properties

        #region Common

        /// <summary>
        /// The first PropertyClassification argument runs 10 to 70 in steps of ten, giving the
        /// order of the seven shape entries.
        /// </summary>
        [DataMember]
        [EmbeddedEditor(true)]
        [PropertyClassification(10, "Circle Defaults", "Default Shape Settings", "Circle Defaults")]
        public StandardShapeSettings CircleSettings { get; set; }

        [DataMember]
        [EmbeddedEditor(true)]
        [PropertyClassification(20, "Diamond Defaults", "Default Shape Settings", "Diamond Defaults")]
        public StandardShapeSettings DiamondSettings { get; set; }

        [DataMember]
        [EmbeddedEditor(true)]
        [PropertyClassification(30, "Square Defaults", "Default Shape Settings", "Square Defaults")]
        public StandardShapeSettings SquareSettings { get; set; }

        [DataMember]
        [EmbeddedEditor(true)]
        [PropertyClassification(40, "Triangle Left Defaults", "Default Shape Settings", "Triangle Left Defaults")]
        public StandardShapeSettings TriangleLeftSettings { get; set; }

        [DataMember]
        [EmbeddedEditor(true)]
        [PropertyClassification(50, "Triangle Right Defaults", "Default Shape Settings", "Triangle Right Defaults")]
        public StandardShapeSettings TriangleRightSettings { get; set; }

        [DataMember]
        [EmbeddedEditor(true)]
        [PropertyClassification(60, "Triangle Up Defaults", "Default Shape Settings", "Triangle Up Defaults")]
        public StandardShapeSettings TriangleUpSettings { get; set; }

        [DataMember]
        [EmbeddedEditor(true)]
        [PropertyClassification(70, "Triangle Down Defaults", "Default Shape Settings", "Triangle Down Defaults")]
        public StandardShapeSettings TriangleDownSettings { get; set; }

        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// Returns a fixed label, so any display that relies on ToString shows the same text for
        /// every instance.
        /// </summary>
        public override string ToString()
        {
            return "Defaults";
        }
        #endregion
    }
}
