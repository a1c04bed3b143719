using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.Samples.Entity;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
	/// <summary>
	/// The sample editor's side of ISampleService: a context to fill in a new sample, or to change a
	/// stored one, for a flow, rule or matrix rule. The context holds the sample's name and the
	/// element's declared inputs (as its behavior processes them); saving it stores the sample as a
	/// FlowSample of that element, in the element's folder, listed in the sample tree.
	/// </summary>
	public class SampleService
	{
		public static readonly SampleService Instance = new SampleService();

		/// <summary>
		/// inputsContextId, when given, names a context whose data the new sample starts from.
		/// </summary>
		public string RegisterContextToAddSample(AbstractUserContext userContext, MappingContext mappingContext, string inputsContextId)
		{
			DataPair[] existingData = !string.IsNullOrEmpty(inputsContextId) ? UnitTestHelper.GetCloneOfDataInContext(inputsContextId) : null;
			return RegisterContext(mappingContext, existingData, null);
		}

		public string RegisterContextToEditSample(AbstractUserContext userContext, MappingContext mappingContext, string sampleId)
		{
			FlowSample sample = FlowSampleEntityProvider.GetById(sampleId);
			if (sample == null)
			{
				throw new LoggedException("Sample not found: " + sampleId);
			}
			DataPair[] data = (sample.Data ?? new DataPair[0]).Concat(new[] { new DataPair(AddSampleStep.NAME, sample.EntityName) }).ToArray();
			return RegisterContext(mappingContext, data, sample);
		}

		private static string RegisterContext(MappingContext mappingContext, DataPair[] data, FlowSample sample)
		{
			if (mappingContext == null)
			{
				throw new ArgumentNullException(nameof(mappingContext));
			}
			IInputDataProvider host = mappingContext.GetObject<IInputDataProvider>(true);
			DataDescription[] inputs = host.GetProcessedDeclaredInputData() ?? new DataDescription[0];
			DataDescription[] fields = new[] { new DataDescription(typeof(string), AddSampleStep.NAME) }.Concat(inputs.Where(i => i.Name != AddSampleStep.NAME)).ToArray();
			DynamicObjectContextProvider inputProvider = fields.GetEditableDynamicObjectContextProvider(data, true);

			BlenderContextProvider provider;
			switch (mappingContext.Type)
			{
				case MappingContextType.Flow:
					provider = new FlowContextProvider(mappingContext.GetObject<Flow>(true), inputProvider);
					break;
				case MappingContextType.Rule:
					provider = new RuleContextProvider(mappingContext.GetObject<Rule>(true), inputProvider);
					break;
				case MappingContextType.Matrix:
					provider = new MatrixRuleContextProvider(mappingContext.GetObject<MatrixRule>(true), inputProvider);
					break;
				default:
					throw new LoggedException("Samples are not kept for " + mappingContext.Type);
			}

			string elementId = mappingContext.ElementId;
			provider.BeforeEditComplete += (sender, args) =>
			{
				try
				{
					if (args.Result == EditCompleteType.Saved)
					{
						SaveSample(inputProvider.Target.Data, sample, elementId);
					}
				}
				finally
				{
					ContextProviderRegistration.UnregisterProvider(inputProvider.ContextID);
				}
			};
			return ContextProviderRegistration.RegisterContext(provider);
		}

		private static void SaveSample(DataPair[] data, FlowSample sample, string elementId)
		{
			string name = data.FirstOrDefault(d => d.Name == AddSampleStep.NAME)?.OutputValue as string;
			if (string.IsNullOrEmpty(name))
			{
				throw new BusinessRuleException("Name not specified");
			}
			if (sample == null)
			{
				ElementRegistration element = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), elementId);
				sample = new FlowSample { Id = Guid.NewGuid().ToString(), ShowInTree = true, ForFlows = new[] { elementId }, EntityFolderID = element?.EntityFolderID };
			}
			sample.EntityName = name;
			sample.Data = data.Where(d => d.Name != AddSampleStep.NAME).ToArray();
			new ORM<FlowSample>().Store(sample);
		}
	}
}
