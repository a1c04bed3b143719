/*
 * Defines the objects that XmlSerializer maps DMN decision-model XML onto. A model holds input
 * data and decisions, a decision may carry a decision table of inputs, outputs and rules, and each
 * rule holds input and output entry expressions in column order. AllowedValues reads and writes
 * its own XML, keeping the raw text of a value list and splitting it into items only when Values
 * is read. Utf8StringWriter lets a writer built over a StringWriter declare UTF-8.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using TorveNor.Utilities;

namespace TorveNor.ProjectConversion.DMN
{
    #region XL_DEFINITIONS

    public class AllowedValues : IXmlSerializable
    {
        /// <summary>
        /// Holds the unsplit list exactly as read. Values parses it again on every read, so no
        /// cached array can go out of date.
        /// </summary>
        private string Text { get; set; }

        public string[] Values
        {
            get
            {
                // Splits on every comma, trims each item and strips one pair of surrounding double
                // quotes, so the text "a", "b" , c yields a, b and c. Null or whitespace text
                // gives null, not an empty array.
                return !string.IsNullOrWhiteSpace(Text) ? Text.Split(',').Select(i =>
                    {
                        var val = i.Trim();
                        // Only an item quoted at both ends is unwrapped. A quote on just one side
                        // is left in place.
                        if (val.StartsWith(@"""") && val.EndsWith(@""""))
                        {
                            val = val.Substring(1, val.Length - 2);
                        }

                        return val;
                    }).ToArray()
                    : null;
            }
        }
        
        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            // Values is null for blank text, so an empty array is used and the result is an empty
            // string.
            return string.Join(",", Values ?? new string[0]);
        }

        public XmlSchema GetSchema()
        {
            // The IXmlSerializable contract expects null here.
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Reads the wrapping element, its text child and the closing tag, in that order. A
            // differently named child makes ReadElementString throw.
            reader.MoveToContent();
            reader.ReadStartElement();
            Text = reader.ReadElementString("text");
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // XmlSerializer writes the wrapping element itself, so only the text child is written
            // here, which is the shape ReadXml consumes.
            writer.WriteElementString("text", Text);
        }
    }
    
    /// <summary>
    /// DmnConversion reads Name, Id and DecisionTable from this when it builds a rule table.
    /// </summary>
    public class Decision : NamedElement
    {
        [XmlElement("informationRequirement")]
        public List<InformationRequirement> InformationRequirements { get; set; }
        [XmlElement("variable")]
        public Variable OutputVariable { get; set; }
        [XmlElement("literalExpression")]
        public Expression Expression { get; set; }
        [XmlElement("decisionTable")]
        public DecisionTable DecisionTable { get; set; }
    }
    
    public class DecisionRule : IdedElement
    {
        [XmlAttribute("label")]
        public string Label { get; set; }
        [XmlElement("description")]
        public string Description { get; set; }
        [XmlElement("inputEntry")]
        public List<Expression> InputEntries { get; set; }
        [XmlElement("outputEntry")]
        public List<Expression> OutputEntries { get; set; }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            // A null list joins to empty text, so a rule with neither list prints just "->".
            var input = string.Join(",", InputEntries?.Select(i => i?.ToString()) ?? new string[0]);
            var output = string.Join(",", OutputEntries?.Select(i => i?.ToString()) ?? new string[0]);
            return input + "->" + output;
        }
    }

    public class DecisionTable : IdedElement
    {
        [XmlAttribute("hitPolicy")]
        public string HitPolicy { get; set; }
        [XmlAttribute("aggregation")]
        public string Aggregation { get; set; }
        [XmlElement("input")]
        public List<DecisionTableInput> Inputs { get; set; }
        [XmlElement("output")]
        public List<DecisionTableOutput> Outputs { get; set; }
        [XmlElement("rule")]
        public List<DecisionRule> Rules { get; set; }
    }

    public class DecisionTableInput : IdedElement
    {
        [XmlAttribute("label")]
        public string Label { get; set; }
        [XmlElement("inputExpression")]
        public Expression InputExpression { get; set; }
        [XmlElement("inputValues")]
        public AllowedValues AllowedInputValues { get; set; }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return string.Format("{0}: {1}", Label, InputExpression);
        }
    }
    
    public class DecisionTableOutput : NamedElement
    {
        [XmlAttribute("label")]
        public string Label { get; set; }
        [XmlAttribute("typeRef")]
        public string TypeRef { get; set; }
        [XmlElement("outputValues")]
        public AllowedValues AllowedOutputValues { get; set; }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            // Example: name Risk, typeRef string and label Level give Risk:string/Level. A blank
            // TypeRef drops the colon part.
            return Name + (string.IsNullOrWhiteSpace(TypeRef) ? "" : ":" + TypeRef) + "/" + Label;
        }
    }

    /// <summary>
    /// Root of a parsed or exported model. ConvertToDefinitions walks only Decisions, and export
    /// fills only Decisions.
    /// </summary>
    public class DmnModel
    {
        [XmlElement("inputData")]
        public List<InputData> InputData { get; set; }
        [XmlElement("decision")]
        public List<Decision> Decisions { get; set; }        
    }

    /// <summary>
    /// String writer that reports UTF-8 as its encoding
    /// </summary>
    public class Utf8StringWriter : StringWriter
    {
        /// <summary>
        /// StringWriter reports UTF-16 by default, so an XML declaration written through it would
        /// otherwise name that encoding.
        /// </summary>
        public override Encoding Encoding => Encoding.UTF8;
    }
    
    #endregion // XL_DEFINITIONS
}
