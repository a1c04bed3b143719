/*
 * Flow step that reads a value from the current page session and hands it on as the single output
 * "PageData" under the outcome "Done". At run time it finds the page context id in the flow's
 * state data, loads the PageSession for that id, and returns either the session's folder id or a
 * named page parameter, depending on DataType. Every designer property is set through
 * ChangeProperty, which raises PropertyChanged. Changes to DataType or VariableType also raise
 * "OutcomeScenarios", whose declared output type follows those same two settings.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Services.Image;
using NorbeTix.UI.Utilities;
using System;
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.Folder
{
	[Writable]
	[AutoRegisterStep("Get Page Variable", new string[]
	{
		"Dashboard Management"
	})]
	public class GetPageVariable : ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer, INotifyPropertyChanged, IStepWithDefaultShapeSettings
    {
        // Backing field for DataType. It is public but hidden from the property grid, and
        // OutcomeScenarios and Run read it directly.
        [WritableValue]
        [PropertyHidden]
		public PageVariableTypeGet dataType;

        [WritableValue]
        private string variableName;

        [WritableValue]
        private DecisionsType variableType;

        public GetPageVariable()
        {
        }

        [PropertyClassification(10, "Data Type", new string[]
        {
            "Page Context"
        })]
        public PageVariableTypeGet DataType
        {
            get 
            { 
                return this.dataType; 
            }
            set 
            {
                // Also raises "OutcomeScenarios" because the declared type of the output depends
                // on DataType.
                this.ChangeProperty<PageVariableTypeGet>(ref dataType, value, new string[]
                {
                    "DataType",
                    "OutcomeScenarios"
                });
            }
        }
        
        [PropertyClassification(20, "Variable Name", new string[]
        {
            "Page Context"
        })]
        [PropertyHiddenByValue("DataType", PageVariableTypeGet.FolderId, true)]
		public string VariableName
        {
            get 
            { 
                return this.variableName; 
            }
            set 
            {
                this.ChangeProperty<string>(ref variableName, value, new string[]
                {
                    "VariableName"
                });
            }
        }

		[NullRule]
        [PropertyClassification(30, "Expected Type", new string[]
        {
            "Page Context"
        })]
        [PropertyHiddenByValue("DataType", PageVariableTypeGet.PageVariable, false)]
        public DecisionsType VariableType
        {
            get { return this.variableType; }
            set 
            {
                // Also raises "OutcomeScenarios" because under PageVariable this value is the
                // declared output type.
                this.ChangeProperty<DecisionsType>(ref variableType, value, new string[]
                {
                    "VariableType",
                    "OutcomeScenarios"
                });
            }
        }

        // The step takes no inputs; everything it needs comes from the flow state and the page
        // session at run time.
        public DataDescription[] InputData
        {
            get
            {
				return new DataDescription[0];
            }
		}

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				DecisionsType decisionsType;
				// Any DataType other than PageVariable yields a folder id, so the output is
				// described with a QuameVex built from the string type.
				if (this.dataType != PageVariableTypeGet.PageVariable)
				{
					decisionsType = new QuameVex(typeof(string));
				}
				else
				{
					decisionsType = this.variableType;
				}
				// This can only be null under PageVariable with no VariableType set, and the step
				// then offers no outcome until a type is chosen.
				if (decisionsType == null)
				{
					return new OutcomeScenarioData[0];
				}
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData("Done", new DataDescription[]
					{
						new DataDescription(decisionsType, "PageData", false, true, true)
					})
				};
			}
		}

		public ResultData Run(StepStartData data)
		{
			object pageData = null;
			// Find context id
			string contextId = FlowEngine.GetTopFlowTrackingData(data.FlowTrackingID).LastFlowStateData["PageContextId"] as string;
			if (String.IsNullOrWhiteSpace(contextId)) { throw new BusinessRuleException("Page Context Id not found."); }

			// Find current page context
			PageSession session = PageService.GetPageSession(contextId);
			// If no session exists for the id, the step also fails with a business-rule error
			// instead of returning a null output.
			if (session == null) { throw new BusinessRuleException("Page Context not found."); }

			if (this.dataType == PageVariableTypeGet.FolderId)
			{
				pageData = session.FolderId;
			}
			else
			{
				// A blank variable name leaves pageData null, so the step still completes with
				// "Done" and a null PageData.
				if (!String.IsNullOrWhiteSpace(this.variableName))
				{
					DataPair pageParameter = PageService.Instance.GetPageParameter(UserContextHolder.GetCurrent(), contextId, this.variableName);
					// A parameter that does not exist also gives a null output rather than an
					// error.
					pageData = ((pageParameter == null) ? null : pageParameter.OutputValue);
				}
			}
			return new ResultData("Done", new DataPair[]
			{
				new DataPair("PageData", pageData)
			});
		}


		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			this.InvokePropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		protected void InvokePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot cause a null invocation.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(sender, args);
			}
		}
		// Stores the value only when it differs by object.Equals, then raises PropertyChanged once
		// for each name given, and returns whether anything changed. For example, setting DataType
		// to its current value returns false and raises nothing. A null names array raises no
		// events.
		protected bool ChangeProperty<T>(ref T property, T value, params string[] propertyNames)
		{
			if (object.Equals(property, value))
			{
				return false;
			}
			property = value;
			foreach (string propertyName in propertyNames ?? new string[0])
			{
				this.OnPropertyChanged(propertyName);
			}
			return true;
		}

		public FlowStepShapeSettings DefaultShapeSettings
		{
			get
			{
				// Default designer shape: a 62 by 62 stored SVG image with a transparent
				// background and border.
				return new FlowStepShapeSettings
				{
					HasImage = true,
					ShapeType = FlowStepShapeType.Image,
                    Image = new ImageInfo { ImageType = ImageInfoType.StoredImage, ImageId = @"flow step images|get_page_variable.svg" },
					Width = 62,
					Height = 62,
					ShapeSettings = new FlowStepCustomShapeSettings
					{
						OverrideBackgroundColor = true,
						BackgroundColor = DesignerColor.Transparent,
						BorderWidth = 1,
						BorderColor = DesignerColor.Transparent
					}
				};
			}
		}
	}
}
