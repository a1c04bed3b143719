/*
 * Workflow step that translates an input string through the translation service and returns it
 * under the Result outcome. The UseCurrentLanguage setting reshapes the inputs. When false, the
 * step asks for a Language input with a language picker. When true, that input is dropped and Run
 * can fall back to the current account's language.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Translation;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	[AutoRegisterStep("Translate Text", "Data", "Text")]
	[Writable]
	[ShapeImageAndColorProvider(null,"flow step images|string.svg")]
	public class TranslateStep : ISyncStep, IDataConsumer
	{
		[PropertyClassification(new string[] { "Settings" }, "Use Current Language", 0)]
		public bool UseCurrentLanguage
		{
			get { return useCurrentLanguage; }
			// Raises the event for InputData rather than for this property, because toggling the
			// flag adds or removes the Language input.
			set { useCurrentLanguage = value; OnPropertyChange("InputData"); }
		}

		/// <summary>
		/// The default of false means the Language input is shown.
		/// </summary>
		[WritableValue]
		private bool useCurrentLanguage = false;

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new[]
					   {
						   new OutcomeScenarioData("Result",
												   new []
												   {
													   new DataDescription(typeof(string),"Translated String"),
												   })
					   };

			}
		}
		public DataDescription[] InputData
		{
			get
			{
				List<DataDescription> inputs = new List<DataDescription>();
				if (!UseCurrentLanguage)
				{
					inputs.Add(new DataDescription(typeof(string), "Language")
					{
						EditorAttribute = new TorveNor.ServiceLayer.Services.Accounts.LanguagePicker()
					});
				}
				inputs.Add(new DataDescription(typeof(string),"For String")); 

				return inputs.ToArray();
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChange(string fieldName)
		{
			this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(fieldName));
		}

		public ResultData Run(StepStartData data)
		{
			// The null-conditional turns a null Language value into null instead of throwing.
			var language = data.Data["Language"]?.ToString();
			var forString = data.Data["For String"].ToString();

				// The fallback applies only when the setting is on and no language was supplied,
				// so a supplied language still wins.
				if (UseCurrentLanguage && String.IsNullOrEmpty(language))
				{
					language = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent().GetAccount().LanguageName;
				}

				var translationService = TranslationService.Instance;
				var userContext = UserContextHolder.GetCurrent();
				var result = translationService.GetTranslation(userContext, language, forString);

				Dictionary<string, object> returnData = new Dictionary<string, object>();
				returnData["Translated String"] = result;

				return new ResultData("Result", returnData);
		}
	}
}
