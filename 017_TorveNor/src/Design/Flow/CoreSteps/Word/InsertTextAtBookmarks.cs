/*
 * Replaces named bookmarks or delimited tokens in a Word document with supplied text and outputs
 * the edited document. The configuration properties feed each other: picking DocumentFile fills
 * Bookmarks, and through UpdateTokens fills Tokens, from the file's contents. Those lists,
 * together with Mode, MergePhrases and IsDynamicDocument, decide which inputs InputData declares.
 * Run reads back the same input names, builds DocumentPhrase pairs (or takes them whole from
 * "Merge Data") and hands them to WordUtility. Any exception during a run is returned as the
 * "Failed" outcome carrying its message rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
	/// <summary>
	/// This step replaces bookmarks or tokens in a Word document with
	/// specific replacement text.
	/// </summary>
	[AutoRegisterStep("Replace Text In Word Document", "Data", "MS Word")]
	[ShapeImageAndColorProvider(null, "flow step images|type_doc.svg")]
	[Writable, ValidationRules]
	public class InsertTextAtBookmarks : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDataProducer, INotifyPropertyChanged, IValidationSource, IDefaultInputMappingStep
	{
		/// <summary>
		/// These key names are shared by InputData, OutcomeScenarios and Run, so a change to one
		/// must be made in all three places.
		/// </summary>
		const string INPUT_DOC_FILE = "InputDocumentFile";
		const string OUTPUT_DOC_FILE = "OutputDocumentFile";
		const string OUTPUT_ERROR_MESSAGE = "ErrorMessage";

		/// <summary>
		/// Defaults to Bookmark, the enum's first member.
		/// </summary>
		[WritableValue]
		WordReplaceMode mode;

		/// <summary>
		/// Gets or sets whether to replace bookmarks or tokens in the Word document.
		/// </summary>
		[PropertyClassification(new[] { "Configuration" }, "Replace Mode", 0)]
		[EnumEditor(SelectStringEditorType.RadioList, true)]
		public WordReplaceMode Mode
		{
			get { return mode; }
			set
			{
				mode = value;
				OnPropertyChanged("Mode");
				// Mode changes which inputs InputData returns, so listeners are also told to
				// re-read InputData.
				OnPropertyChanged("InputData");
			}
		}

		/// <summary>
		/// Token delimiters default to braces.
		/// </summary>
		[WritableValue]
		string startOfToken = "{";

		/// <summary>
		/// Gets or sets the starting delimiter for tokens in the Word document.
		/// </summary>
		[PropertyClassification(new[] { "Replace Tokens" }, "Start Of Token", 0)]
		[PropertyHiddenByValue("Mode", WordReplaceMode.Token, false)]
		[BooleanPropertyHidden("MergePhrases")]
		[BooleanPropertyHidden("IsDynamicDocument")]
		[RequiredProperty("Start Of Token is required")]
		public string StartOfToken
		{
			get
			{
				return startOfToken;
			}
			set
			{
				// The equality check avoids rescanning the document when the same delimiter is set
				// again.
				if (startOfToken != value)
				{
					startOfToken = value;
					// Rescans the picked document with the new delimiters; the Tokens setter then
					// raises the InputData change.
					UpdateTokens();
					OnPropertyChanged("StartOfToken");
				}
			}
		}

		[WritableValue]
		string endOfToken = "}";
		
		/// <summary>
		/// Gets or sets the ending delimiter for tokens in the Word document
		/// </summary>
		[PropertyClassification(new[] { "Replace Tokens" }, "End Of Token", 1)]
		[PropertyHiddenByValue("Mode", WordReplaceMode.Token, false)]
		[BooleanPropertyHidden("MergePhrases")]
		[BooleanPropertyHidden("IsDynamicDocument")]
		[RequiredProperty("End Of Token is required")]
		public string EndOfToken
		{
			get
			{
				return endOfToken;
			}
			set
			{
				if (endOfToken != value)
				{
					endOfToken = value;
					UpdateTokens();
					OnPropertyChanged("EndOfToken");
				}
			}
		}

		[WritableValue]
		bool isDynamicDocument;

		/// <summary>
		/// Gets or sets whether the Word document being replaced is to be passed in as
		/// a step input, or is to be hardcoded in the configuration of the step.
		/// </summary>
		[PropertyClassification(new[] { "Configuration" }, "Get Document From Inputs", 1)]
		public bool IsDynamicDocument 
		{ 
			get
			{
				return isDynamicDocument;
			}
			set
			{
				isDynamicDocument = value;
				// Switching to a passed-in document drops the picked file, and the DocumentFile
				// setter then empties Bookmarks and Tokens. From then on, names are no longer read
				// from a file.
				if (isDynamicDocument)
				{
					DocumentFile = null;
				}
				OnPropertyChanged("IsDynamicDocument");
				OnPropertyChanged("InputData");
			}
		}

		[WritableValue]
		bool mergePhrases;

		/// <summary>
		/// Gets or sets whether the step should use a list of DocumentPhrase
		/// objects as input rather than specific bookmarks or tokens.
		/// </summary>
		[PropertyClassification(new[] { "Configuration" }, "Merge Phrase List", 1)]
		public bool MergePhrases
		{
			get { return mergePhrases; }
			set
			{
				mergePhrases = value;
				OnPropertyChanged("MergePhrases");
				OnPropertyChanged("InputData");
			}
		}

		[WritableValue]
		FileData documentFile;

		/// <summary>
		/// Gets or sets the Word document file to replace text in.
		/// </summary>
		[PropertyClassification(new[] { "Configuration" }, "Pick Document File", 2)]
		[BooleanPropertyHidden("IsDynamicDocument")]
		public FileData DocumentFile
		{
			get
			{
				return documentFile;
			}
			set
			{
				documentFile = value;
				// A missing file, or one without contents, leaves empty arrays rather than null.
				if (documentFile == null || documentFile.Contents == null)
				{
					Bookmarks = new string[0];
					Tokens = new string[0];
				}
				else
				{
					// The field is assigned before this point because UpdateTokens reads
					// documentFile, not the incoming value.
					Bookmarks = WordUtility.GetBookmarks(documentFile.Contents);
					UpdateTokens();
				}
				OnPropertyChanged("DocumentFile");
			}
		}

		[WritableValue]
		string[] bookmarks;

		/// <summary>
		/// An array of bookmarks that exist in the Word document.
		/// </summary>
		[PropertyClassification(new[] { "Replace Bookmarks" }, "Bookmarks", 3)]
		[BooleanPropertyHidden("IsDynamicDocument", false)]
		[BooleanPropertyHidden("MergePhrases")]
		[PropertyHiddenByValue("Mode", WordReplaceMode.Bookmark, false)]
		public string[] Bookmarks
		{
			get { return bookmarks; }
			set
			{
				bookmarks = value;
				OnPropertyChanged("Bookmarks");
				// The bookmark names become step inputs, so InputData is refreshed whenever the
				// list changes.
				OnPropertyChanged("InputData");
			}
		}

		[WritableValue]
		bool everyInstance;

		/// <summary>
		/// True if the step should be replacing every instance of the bookmark in the document, 
		/// false if it should only replace the first instance. (Default=False)
		/// </summary>
		[PropertyClassification(new[] { "Replace Bookmarks" }, "Replace Every Instance", 4)]
		[BooleanPropertyHidden("IsDynamicDocument", true)]
		[PropertyHiddenByValue("Mode", WordReplaceMode.Bookmark, false)]
		public bool EveryInstance
		{
			get { return everyInstance; }
			set
			{
				everyInstance = value;
				OnPropertyChanged("EveryInstance");
			}
		}

		[WritableValue]
		string[] tokens;

		/// <summary>
		/// An array of tokens that exist in the Word document.
		/// </summary>
		[PropertyClassification(new[] { "Replace Tokens" }, "Tokens", 2)]
		[BooleanPropertyHidden("IsDynamicDocument", false)]
		[BooleanPropertyHidden("MergePhrases")]
		[PropertyHiddenByValue("Mode", WordReplaceMode.Token, false)]
		public string[] Tokens
		{
			get { return tokens; }
			set
			{
				tokens = value;
				OnPropertyChanged("Tokens");
				// As with Bookmarks, each token name becomes a step input.
				OnPropertyChanged("InputData");
			}
		}

		/// <summary>
		/// Refills Tokens from the picked document using the current delimiters and the current
		/// matchCase value. If either delimiter is empty or there are no file contents, the result
		/// is an empty array.
		/// </summary>
		void UpdateTokens()
		{
			if (string.IsNullOrEmpty(StartOfToken) || string.IsNullOrEmpty(EndOfToken) || documentFile == null || documentFile.Contents == null)
			{
				Tokens = new string[0];
				return;
			}
			Tokens = WordUtility.GetTokens(documentFile.Contents, StartOfToken, EndOfToken, matchCase);
		}

		/// <summary>
		/// Defaults to true and is passed to both token scanning and token replacement.
		/// </summary>
		[WritableValue]
		bool matchCase = true;

		[PropertyClassification(new[] { "Replace Tokens" }, "Match Case", 4)]
		[BooleanPropertyHidden("IsDynamicDocument", true)]
		[PropertyHiddenByValue("Mode", WordReplaceMode.Token, false)]
		public bool MatchCase
		{
			get { return matchCase; }
			set
			{
				matchCase = value;
				OnPropertyChanged("MatchCase");
			}
		}

		/// <summary>
		/// Runs the step to replace the specified bookmarks or tokens in the
		/// specified Word document.
		/// </summary>
		public ResultData Run(StepStartData data)
		{
			try
			{
				// A dynamic document comes from the InputDocumentFile input; a value that is not a
				// FileData becomes null through the as cast and is rejected below.
				FileData fileData = IsDynamicDocument ? data[INPUT_DOC_FILE] as FileData : DocumentFile;
				if (fileData == null)
				{
					throw new LoggedException("Input document file is not specified");
				}
				var byteArray = fileData.Contents;
				// In this path every name and text arrives in one DocumentPhrase array, and the
				// configured Bookmarks and Tokens lists are not consulted.
				if (MergePhrases)
				{
					var phrases = data["Merge Data"] as DocumentPhrase[];
					if (phrases == null)
					{
						throw new LoggedException("Merge Data Missing");
					}
					switch (Mode)
					{
						case WordReplaceMode.Bookmark:
							// The flag is read from the step input only for a dynamic document,
							// matching InputData, which declares EveryInstance only in that case.
							var everyInstance = IsDynamicDocument ? (bool)data["EveryInstance"] : EveryInstance;
							byteArray = WordUtility.ReplaceTextAtBookmarks(byteArray, phrases, everyInstance);
							break;
						case WordReplaceMode.Token:
							var matchCase = IsDynamicDocument ? (bool)data["MatchCase"] : MatchCase;
							byteArray = WordUtility.ReplaceTextByTokens(byteArray, phrases, matchCase);
							break;
						default:
							throw new LoggedException("Unknown replace mode: " + Mode);
					}
				}
				else
				{
					switch (Mode)
					{
						case WordReplaceMode.Bookmark:
							// An empty name list stops the run before any inputs are looked up.
							if (ArrayUtilities.IsEmpty(Bookmarks))
							{
								throw new LoggedException("No one bookmark specified");
							}
							var everyInstance = IsDynamicDocument ? (bool)data["EveryInstance"] : EveryInstance;
							List<DocumentPhrase> bookmarksArray = new List<DocumentPhrase>();
							foreach (string bookmark in Bookmarks)
							{
								// Each bookmark name is also its input key. A value that is null
								// or not a string leaves that name out of the phrase list: with
								// Bookmarks ["Client","Date"] and a null Date input, only one
								// phrase, for Client, is passed on.
								string replacementText = data[bookmark] as string;
								if (replacementText != null)
								{
									bookmarksArray.Add(new DocumentPhrase
									{
										Name = bookmark,
										Text = replacementText
									});
								}
							}
							byteArray = WordUtility.ReplaceTextAtBookmarks(byteArray, bookmarksArray.ToArray(), everyInstance);
							break;
						case WordReplaceMode.Token:
							if (ArrayUtilities.IsEmpty(Tokens))
							{
								throw new LoggedException("No one token specified");
							}
							// Same source rule as EveryInstance: the step input is used for a
							// dynamic document, the property otherwise.
							var matchCase = IsDynamicDocument ? (bool)data["MatchCase"] : MatchCase;
							List<DocumentPhrase> tokensArray = new List<DocumentPhrase>();
							foreach (string token in Tokens)
							{
								// Tokens follow the same rule as bookmarks: names without a string
								// value are skipped.
								string replacementText = data[token] as string;
								if (replacementText != null)
								{
									tokensArray.Add(new DocumentPhrase
									{
										Name = token,
										Text = replacementText
									});
								}
							}
							byteArray = WordUtility.ReplaceTextByTokens(byteArray, tokensArray.ToArray(), matchCase);
							break;
						default:
							throw new LoggedException("Unknown replace mode: " + Mode);
					}
				}

				// The output keeps the input file's name and carries the rewritten bytes.
				var outputData = new Dictionary<string, object>
				{
					{ OUTPUT_DOC_FILE , new FileData(fileData.FileName, byteArray) }
				};
				return new ResultData("Done", outputData);
			}
			catch (Exception ex)
			{
				// The LoggedExceptions thrown above also end up here, so the caller sees their
				// text under ErrorMessage.
				var outputData = new Dictionary<string, object> { { OUTPUT_ERROR_MESSAGE, ex.Message } };
				return new ResultData("Failed", outputData);
			}
		}

		/// <summary>
		/// Returns the input data needed based upon the configured settings.
		/// </summary>
		public DataDescription[] InputData
		{
			get
			{
				// Inputs are listed in a fixed order. For example, a dynamic Bookmark step with
				// Bookmarks ["A","B"] and no merge list declares InputDocumentFile, A, B,
				// EveryInstance.
				List<DataDescription> inputs = new List<DataDescription>();
				if (IsDynamicDocument)
				{
					inputs.Add(new DataDescription(typeof(FileData), INPUT_DOC_FILE, false, false, true));
				}
				if (MergePhrases)
				{
					inputs.Add(new DataDescription(typeof(DocumentPhrase), "Merge Data", true));
				}
				switch (Mode)
				{
					case WordReplaceMode.Bookmark:
						// When MergePhrases is on, the single Merge Data input replaces the
						// per-name inputs.
						if (!MergePhrases && Bookmarks != null)
						{
							foreach (string bookmark in Bookmarks)
							{
								var input = new DataDescription(typeof(string), bookmark, false, false, true)
								{
									DisplayName = bookmark
								};
								inputs.Add(input);
							}
						}
						if (IsDynamicDocument)
						{
							// The flag becomes an input only for a dynamic document; otherwise Run
							// takes it from the property.
							inputs.Add(new DataDescription(typeof(bool), "EveryInstance"));
						}
						break;
					case WordReplaceMode.Token:
						if (!MergePhrases && Tokens != null)
						{
							foreach (string token in Tokens)
							{
								inputs.Add(new DataDescription(typeof(string), token, false, false, false));
							}
						}
						if (IsDynamicDocument)
						{
							inputs.Add(new DataDescription(typeof(bool), "MatchCase"));
						}
						break;
					default:
						// WordReplaceMode has only two members, so this is reached only for a
						// value outside them.
						throw new LoggedException("Unknown replace mode: " + Mode);
				}
				return inputs.ToArray();
			}
		}

		/// <summary>
		/// Returns the output data that will be produced by the step.
		/// </summary>
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new[]
				{
					new OutcomeScenarioData("Done", new[]
					{
						new DataDescription(typeof(FileData), OUTPUT_DOC_FILE, false, false, false)
					}),
					new OutcomeScenarioData("Failed", new[]
					{
						new DataDescription(typeof(string), OUTPUT_ERROR_MESSAGE, false, false, false)
					})
				};
			}
		}

		/// <summary>
		/// Returns a set of validation issues if there are problems with the step 
		/// configuration.
		/// </summary>
		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			// A picked document must have contents at design time, whereas a dynamic one arrives
			// at run time.
			if (!IsDynamicDocument)
			{
				if (DocumentFile == null || DocumentFile.Contents == null)
				{
					issues.Add(new ValidationIssue(this, "Document file is not picked", "Document file is required", BreakLevel.Fatal, nameof(DocumentFile)));
				}
			}
			// Empty name lists matter only when the names, not a phrase list, drive the
			// replacement.
			if (!MergePhrases)
			{
				switch (Mode)
				{
					case WordReplaceMode.Bookmark:
						if (ArrayUtilities.IsEmpty(Bookmarks))
						{
							// For a dynamic document the issue points at Bookmarks so that names
							// can be entered there; for a picked document it means the file itself
							// has no bookmarks.
							if (IsDynamicDocument)
							{
								issues.Add(new ValidationIssue(this, "At least one bookmark must be specified", "No bookmarks", BreakLevel.Fatal, nameof(Bookmarks)));
							}
							else
							{
								issues.Add(new ValidationIssue(this, "There are no bookmarks to replace", "No bookmarks", BreakLevel.Fatal));
							}
						}
						break;
					case WordReplaceMode.Token:
						if (ArrayUtilities.IsEmpty(Tokens))
						{
							// Same split as for bookmarks, applied to the Tokens list.
							if (IsDynamicDocument)
							{
								issues.Add(new ValidationIssue(this, "At least one token must be specified", "No tokens", BreakLevel.Fatal, nameof(Tokens)));
							}
							else
							{
								issues.Add(new ValidationIssue(this, "There are no tokens to replace", "No tokens", BreakLevel.Fatal));
							}
						}
						break;
					default:
						throw new LoggedException("Unknown replace mode: " + Mode);
				}
			}
			return issues.ToArray();
		}

		/// <summary>
		/// Returns the default inputs to use with the step.
		/// </summary>
		public IInputMapping[] DefaultInputs
		{
			get
			{
				// The flag input exists only for a dynamic document, so a step with a picked
				// document gets no default mappings. A dynamic Bookmark step gets EveryInstance
				// preset to the constant true, and a Token step gets MatchCase preset.
				var dataDescription = Mode == WordReplaceMode.Bookmark ? InputData.FirstOrDefault(d => d.Name == "EveryInstance") : InputData.FirstOrDefault(d => d.Name == "MatchCase");
				if (dataDescription == null)
				{
					return new IInputMapping[0];
				}
				return new IInputMapping[]
				{
					new ConstantInputMapping
					{
						InputDataName = dataDescription.Name,
						Value = true
					}
				};
			}
		}
	}
}
