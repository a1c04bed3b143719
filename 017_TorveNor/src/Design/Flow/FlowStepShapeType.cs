using TorveNor.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// These are the different formatting options for step figures
    /// within the flow designer.
    /// </summary>
    [DataContract]
    public enum FlowStepShapeType
    {
        /// <summary>
        /// A rectangle large enough to display an image.
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("Rectangle - Large Image")]
        Square = 2,

        /// <summary>
        /// A rectangle large enough to display an image.
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("Rectangle - Small Image")]
        NewSquare = 14,

        /// <summary>
        /// A round shape.
        /// </summary>
        [EnumMember]
        Circle = 0,

        /// <summary>
        /// A "diamond" shaped step.
        /// </summary>
        [EnumMember]
        [Description("Diamond - Rule")]
        Diamond = 1,

        /// <summary>
        /// A waypoint - i.e. a small circle.
        /// </summary>
        [EnumMember]
        [Description("Waypoint")]
        Waypoint = 7,

        /// <summary>
        /// Represents the step as a page in the old depreciated style flow forms editor.
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("Page - Form")]
        Form = 8,

        /// <summary>
        /// Represents the step via a task icon.
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("Page - Task")]
        Task = 12,

        /// <summary>
        /// Represents a step via an empty page icon.
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("Page - Empty")]
        Page = 13,

        /// <summary>
        /// Represents the step via an icon as analogous to a stack of 3 papers.
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("Sub Flow")]
        Flow = 9,
        /// <summary>
        /// Represents the step via an icon that resembles the rule icon.
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("Rule Set")]
        RuleSet = 10,

        /// <summary>
        /// Represents the step via a tree icon.
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("Image")]
        Image = 11,

        /// <summary>
        /// A triangle pointing to the right - i.e. a step with a single incoming link but a "branch" to multiple outgoing links.
        /// </summary>
        [EnumMember]
        [Description("Triangle Left - Branch")]
        TriangleLeft = 3,

        /// <summary>
        /// A triangle pointing to the left - i.e. a step with multiple incoming links but a single outgoing link - i.e. a "merge".
        /// </summary>
        [EnumMember]
        [Description("Triangle Right - Merge")]
        TriangleRight = 4,

        /// <summary>
        /// Represents the step using a circle outline and a generic icon in the center.
        /// </summary>
        [EnumMember]
        [Description("Circle (Simple)")]
        SimpleCircle = 50,

        /// <summary>
        /// Represents the step using a rectangle outline with a generic icon in the center.
        /// </summary>
        [EnumMember]
        [Description("Rectangle (Simple)")]
        SimpleRectangle = 51,

        /// <summary>
        /// Represents the step using a triangle outline, pointed to the left, with a generic icon in the center.
        /// </summary>
        [EnumMember]
        [Description("Triangle Left (Simple)")]
        SimpleTriangleLeft = 52,

        /// <summary>
        /// Represents the step using a triangle outline, pointed to the right, with a generic icon in the center.
        /// </summary>
        [EnumMember]
        [Description("Triangle Right (Simple)")]
        SimpleTriangleRight = 53,

        /// <summary>
        /// Represents the step using a triangle outline, pointed up, with a generic icon in the center.
        /// </summary>
        [EnumMember]
        [Description("Triangle Up (Simple)")]
        SimpleTriangleUp = 54,

        /// <summary>
        /// Represents the step using a triangle outline, pointed down, with a generic icon in the center.
        /// </summary>
        [EnumMember]
        [Description("Triangle Down (Simple)")]
        SimpleTriangleDown = 55,

        /// <summary>
        /// Represents the step using an arrow outline, pointed to the left, with a generic icon in the center.
        /// </summary>
        [EnumMember]
        [Description("Arrow Left")]
        ArrowLeft = 56,

        /// <summary>
        /// Represents the step using an arrow outline, pointed to the right, with a generic icon in the center.
        /// </summary>
        [EnumMember]
        [Description("Arrow Right")]
        ArrowRight = 57,

        /// <summary>
        /// Represents the step using an arrow outline, pointed up, with a generic icon in the center.
        /// </summary>
        [EnumMember]
        [Description("Arrow Up")]
        ArrowUp = 58,

        /// <summary>
        /// Represents the step using an arrow outline, pointed down, with a generic icon in the center.
        /// </summary>
        [EnumMember]
        [Description("Arrow Down")]
        ArrowDown = 59,

        /// <summary>
        /// Represents the step using a diamond outline with a generic icon in the center.
        /// </summary>
        [EnumMember]
        [Description("Diamond (Simple)")]
        SimpleDiamond = 60,

        /// <summary>
        /// Represents the step using a cylinder-like icon.
        /// </summary>
        [EnumMember]
        Cylinder = 61,

        /// <summary>
        /// Represents the step using a cube-like icon.
        /// </summary>
        [EnumMember]
        Cube = 62,

        /// <summary>
        /// No graphical prepresentation - tends not to show up well in the UI.
        /// </summary>
        [EnumMember]
        None = 63,

        /// <summary>
        /// A square with a black border
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("Square With Border Icon")]
        SimpleFlowShape = 64,
        /// <summary>
        /// Represents a DMN Decision
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("DMN - Decision")]
        DMNDecision = 65,
        /// <summary>
        /// Represents a DMN Business Knowledge
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("DMN - Business Knowledge")]
        DMNBusinessKnowledge = 66,
        /// <summary>
        /// Represents a DMN Input Data
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("DMN - Input Data")]
        DMNInputData = 67,
        /// <summary>
        /// Represents a DMN Knowledge Source
        /// </summary>
        [EnumMember]
        [SupportsImage]
        [Description("DMN - Knowledge Source")]
        DMNKnowledgeSource = 68
    }
}
