/*
 * Provides XML flow steps: a separately registered XSD serialize step, an XmlTextWriter subclass
 * that can indent its output, and an XPath query step. The query step takes an object or an XML
 * string and builds an XPathDocument from it, serializing non-string objects with XmlSerializer
 * first. It then compiles the XPath through a time-bound cache, applies any configured namespaces
 * and converts the results to the configured return type. At design time, setting XPath can
 * replace ReturnType based on the kind of result the expression yields, and InputData and
 * OutcomeScenarios follow the IsXPathFromInput and ReturnType settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System.Xml.Schema;

namespace TorveNor.Design.Flow.CoreSteps.XML
{
	/// <summary>
	/// Adds no members of its own; it registers the inherited serialize behaviour under the "XSD
	/// Serialize" name and passes both constructors straight to the base class.
	/// </summary>
	[Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|type_xml.svg")]
    [AutoRegisterStep("XSD Serialize", "Object to Serialize", typeof(object), false, "Data", "XSD")]
    public class XSDSerializeStep : XMLSerializeStep
    {
		public XSDSerializeStep() : base() { }
		public XSDSerializeStep(DecisionsType type) : base(type) { }
    }

    internal class XmlTextWriterFull : XmlTextWriter
    {
        /// <summary>
        /// Indented formatting is set only when addIndents is true; otherwise the XmlTextWriter
        /// default formatting stays.
        /// </summary>
        public XmlTextWriterFull(TextWriter sink, bool addIndents)
            : base(sink)
        {
            if (addIndents)
                this.Formatting = System.Xml.Formatting.Indented;
        }

        /// <summary>
        /// Both element overrides forward their arguments unchanged to XmlTextWriter.
        /// </summary>
        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            base.WriteStartElement(prefix, localName, ns);
        }

        public override void WriteEndElement()
        {
            base.WriteEndElement();
        }
    }
	[Writable]
    [ValidationRules]
	[ShapeImageAndColorProvider(null, "flow step images|type_xml.svg")]
    [AutoRegisterStep("XPath Query", "Data", "XML")]
	public class XPathQueryStep : BaseFlowAwareStep, ISyncStep, IDataProducer, IDataConsumer
	{
		private const string _outcomeName = "Done";
		private const string _resultName = "XPath Query Result";
		
		/// <summary>
		/// Caches compiled expressions keyed by the exact XPath text so repeated runs and property
		/// reads skip recompiling; both spans are ten minutes.
		/// </summary>
		private TimeBoundCache<string, XPathExpression> _cachedXPathExpressions =
			new TimeBoundCache<string, XPathExpression>(new TimeSpan(0, 10, 0), new TimeSpan(0, 10, 0));

		[WritableValue]
		private bool _isXPathFromInput;
		/// <summary>
		/// Whether or not to get the XPath from the input or from the property
		/// </summary>
		[NullRule]
		[PropertyClassification(1, "Get XPath from Input", new[] {"Query"})]
		public bool IsXPathFromInput {
			get { return _isXPathFromInput; }
			// InputData is notified as well because it adds an "XPath" input while this flag is
			// true.
			set {
				_isXPathFromInput = value;
				OnPropertyChanged("IsXPathFromInput");
				OnPropertyChanged("InputData");
			}
		}

		[WritableValue]
		private string _xPath;
		/// <summary>
		/// The XPath statement to query the data with
		/// </summary>
		[PropertyClassification(1, "XPath", new[] {"Query"})]
		[BooleanPropertyHidden("IsXPathFromInput", true)]
		public string XPath {
			get { return _xPath; }
			set {
				_xPath = value;
				OnPropertyChanged("XPath");

				// Only a known, non-object result kind replaces ReturnType, so "count(//a)"
				// (Number) switches it to a single double, while node-set queries map to object
				// and keep whatever the user chose.
				var outputData = GetDataDescriptionFromXPath(_xPath);
				if (outputData != null) {
					var type = outputData.Type.GetNativeType();
					if (type != typeof(object) && type != ReturnType.Type.GetNativeType()) {
						ReturnType = new XPathQueryRetrunType {
							Type = outputData.Type,
							IsList = outputData.IsList
						};
					}
				}
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[WritableValue]
		private XPathQueryNamespace[] _xmlNamespaces;
		/// <summary>
		/// The namespaces used within the XML document
		/// </summary>
		[PropertyClassification(2, "Namespaces", new []{"Query"})]
		public XPathQueryNamespace[] XmlNamespaces {
			get { return _xmlNamespaces; }
			set {
				_xmlNamespaces = value;
				OnPropertyChanged("XmlNamespaces");
			}
		}

		[WritableValue]
		private bool _returnXml;
		[PropertyClassification(3, "Return Xml", new []{"Query"})]
		public bool ReturnXml {
			get { return _returnXml; }
			set {
				_returnXml = value;
				OnPropertyChanged("ReturnXml");
				// Either value of the flag resets ReturnType to a list of string, matching the
				// OuterXml strings Run returns when ReturnXml is true.
				ReturnType = new XPathQueryRetrunType {
					Type = new QuameVex(typeof(string)),
					IsList = true
				};
			}
		}

		[WritableValue]
		private XPathQueryRetrunType _returnType;
		[NullRule]
		[PropertyClassification(4, "Return Type", new []{"Query"})]
		[BooleanPropertyHidden("ReturnXml", true)]
		public XPathQueryRetrunType ReturnType {
			// Never yields null: an unset value reads as a fresh list of object, so edits made to
			// that default instance are not stored.
			get { return _returnType ?? new XPathQueryRetrunType {
					Type = new QuameVex(typeof(object)),
					IsList = true
				}; }
			set {
				_returnType = value;
				OnPropertyChanged("ReturnType");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		public DataDescription[] InputData {
			get {
				var list = new List<DataDescription> {
					new DataDescription(new QuameVex(typeof(object)), "To Query")
				};

				if (_isXPathFromInput) {
					list.Add(new DataDescription(new QuameVex(typeof(string)), "XPath"));
				}

				return list.ToArray();
			}
		}

		public ResultData Run(StepStartData data)
		{
			var queryObj = data.Data["To Query"];
			// An input XPath that is not a string becomes null here and falls into the
			// empty-result path below.
			var xPath = _isXPathFromInput ? data.Data["XPath"] as string : _xPath;

			var result = new ResultData(_outcomeName);
			// A null object or blank XPath still ends in "Done", just without a result value.
			if (queryObj != null && !string.IsNullOrWhiteSpace(xPath)) {
				XPathNavigator navigator = null;
				if (queryObj is string) {
					using (var stringReader = new StringReader(queryObj as string)) {
						var xPathDoc = new XPathDocument(stringReader);
						navigator = xPathDoc.CreateNavigator();
					}
				} else {
					// Non-string input is serialized with XmlSerializer for its runtime type, and
					// the stream is rewound so XPathDocument reads it from the start.
					using (var stream = new MemoryStream()) {
						var serializer = new XmlSerializer(queryObj.GetType());
						serializer.Serialize(stream, queryObj);
						stream.Position = 0;
						var xPathDoc = new XPathDocument(stream);
						navigator = xPathDoc.CreateNavigator();
					}
				}

				if (navigator != null) {
					var expression = GetXPathExpression(xPath);
					if (expression == null) {
						// An expression that failed to compile surfaces as an XPathException at
						// run time.
						throw new XPathException($"XPath expression {xPath} is invalid");
					}

					var nsManager = new XmlNamespaceManager(navigator.NameTable);
					if (_xmlNamespaces != null && _xmlNamespaces.Length > 0) {
						foreach (var ns in _xmlNamespaces) {
							nsManager.AddNamespace(ns.Prefix, ns.Uri);
						}

						// The cached expression is shared, so a clone takes the namespace context
						// and the cached copy stays unchanged.
						expression = expression.Clone();
						expression.SetContext(nsManager);
					}

					var evalResult = navigator.Evaluate(expression);
					switch (expression.ReturnType) {
						// An Error result kind leaves the result value unset.
						case XPathResultType.Error:
							break;
						case XPathResultType.NodeSet:
						case XPathResultType.Any: {
							var nodeItr = evalResult as XPathNodeIterator;
							var returnVals = new List<object>(nodeItr.Count);

							var returnType = ReturnType.Type.GetNativeType();
							// With IsList false the loop stops after the first node, and
							// FirstOrDefault below gives null when nothing matched.
							var isList = ReturnType.IsList;

							while (nodeItr.MoveNext()) {
								if (_returnXml) {
									returnVals.Add(nodeItr.Current.OuterXml);
								} else {
									var curValType = nodeItr.Current.ValueType;
									var curVal = nodeItr.Current.Value;
									// A node whose typed value already fits the return type is
									// added as its Value; otherwise ValueAs converts it using the
									// namespace manager, and that conversion may throw.
									if (returnType.IsAssignableFrom(curValType)) {
										returnVals.Add(curVal);
									} else {
										returnVals.Add(nodeItr.Current.ValueAs(returnType, nsManager));
									}
								}

								if (!isList) {
									break;
								}
							}

							if (isList) {
								result[_resultName] = returnVals.ToArray();
							} else {
								result[_resultName] = returnVals.FirstOrDefault();
							}
						} break;
						case XPathResultType.Boolean:
							result[_resultName] = (bool) evalResult;
							break;
						case XPathResultType.Number:
							result[_resultName] = (double) evalResult;
							break;
						case XPathResultType.Navigator:
							result[_resultName] = (string) evalResult;
							break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Compile failures are swallowed and give null; only successful compilations are cached,
		/// so an invalid XPath is recompiled on every call.
		/// </summary>
		public XPathExpression GetXPathExpression(string xPath)
		{
			XPathExpression expression = null;
			if (!string.IsNullOrWhiteSpace(xPath)) {
				expression = _cachedXPathExpressions[xPath];
				if (expression == null) {
					try {
						expression = XPathExpression.Compile(xPath);
					} catch { }

					if (expression != null) {
						_cachedXPathExpressions[xPath] = expression;
					}
				}
			}
			return expression;
		}

		/// <summary>
		/// Turns the expression's result kind into a single output description; an invalid
		/// expression or the Error kind yields null.
		/// </summary>
		public DataDescription GetDataDescriptionFromXPath(string xPath)
		{
			var expression = GetXPathExpression(xPath);
			if (expression != null) {
				Func<string, DecisionsType, bool, DataDescription> toDataDescript =
					(name, type, isList) => new DataDescription(type, name, isList, true, false);
				
				switch (expression.ReturnType) {
					case XPathResultType.NodeSet:
					case XPathResultType.Any:
						return toDataDescript(_resultName, new QuameVex(typeof(object)), true);
					case XPathResultType.Boolean:
						return toDataDescript(_resultName, new QuameVex(typeof(bool)), false);
					case XPathResultType.Number:
						return toDataDescript(_resultName, new QuameVex(typeof(double)), false);
					case XPathResultType.Navigator:
						return toDataDescript(_resultName, new QuameVex(typeof(string)), false);
				}
			}
			return null;
		}

		public override OutcomeScenarioData[] OutcomeScenarios {
			get {
				// With a property XPath, the output comes from the expression but its type and
				// list flag are overwritten by ReturnType; an uncompilable XPath gives no outcomes
				// at all.
				if (!_isXPathFromInput) {
					var outputProps = GetDataDescriptionFromXPath(XPath);
					if (outputProps != null) {
						outputProps.Type = ReturnType.Type;
						outputProps.IsList = ReturnType.IsList;

						return new[] {
							new OutcomeScenarioData(_outcomeName, new[] { outputProps })
						};
					}
					return new OutcomeScenarioData[] { };
				}

				// When the XPath comes from input it cannot be inspected at design time, so the
				// output is built from ReturnType alone.
				var returnType = ReturnType;
				return new [] {
					new OutcomeScenarioData(_outcomeName, new[] {
						new DataDescription(returnType.Type, _resultName, returnType.IsList, true, false)
					})
				};
			}
		}

		public ValidationIssue[] GetValidationIssues()
		{
			var issues = new List<ValidationIssue>();
			// An XPath supplied as input is not checked here; a missing or uncompilable property
			// XPath is fatal.
			if (!IsXPathFromInput) {
				if (string.IsNullOrWhiteSpace(_xPath)) {
					issues.Add(new ValidationIssue(this, "XPath is required", "An XPath statement is required",
						BreakLevel.Fatal, "XPath"));
				} else if (GetXPathExpression(_xPath) == null) {
					issues.Add(new ValidationIssue(this, "XPath is invalid", "The XPath statement is invalid",
						BreakLevel.Fatal, "XPath"));
				}
			}
			return issues.ToArray();
		}
	}

	[ValidationRules]
	public class XPathQueryRetrunType
	{
		[WritableValue]
		[NullRule]
		[PropertyClassification(0, "Type", new []{"Return Type"})]
		public DecisionsType Type { get; set; }

		[WritableValue]
		[PropertyClassification(1, "Is List", new []{"Return Type"})]
		public bool IsList { get; set; }

		public override string ToString()
		{
			if (IsList) {
				return "List of " + Type.Name;
			}
			return Type.Name;
		}
	}

	[ValidationRules]
	public class XPathQueryNamespace
	{
		[WritableValue]
		[NullRule]
		[PropertyClassification(new []{"XML Namespace"})]
		public string Prefix { get; set; }

		[WritableValue]
		[NullRule]
		[PropertyClassification(new []{"XML Namespace"})]
		public string Uri { get; set; }

		public override string ToString()
		{
			// Blank parts print as "?", so Prefix "a" with a blank Uri shows as a="?".
			return $"{(!string.IsNullOrWhiteSpace(Prefix) ? Prefix : "?")}=\"{(!string.IsNullOrWhiteSpace(Uri) ? Uri : "?")}\"";
		}
	}
}
