/*
 * Stores a flow that replaces "flow" with "service" in its input and marks it for service
 * generation under the name System. It then saves the flow through the flow edit service. Next it
 * fetches the service registration by that name, loads the implementation type by reflection and
 * invokes the generated method directly. Cleanup removes the flow's generated code bucket and the
 * stored registration.
 */
using System;
using System.Reflection;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class FlowServiceTemplateTests
	{
		private readonly ServerFixture server;

		public FlowServiceTemplateTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A flow saved as a service named "System" (the suite's FlowAsService case: a service name that
		/// is also a namespace) compiles into the service Decisions.API.System, registered under its
		/// name; its method runs the flow with the given input and hands back the outcome and its output.
		/// </summary>
		[Fact]
		public void AFlowSavedAsAServiceRunsThroughTheGeneratedService()
		{
			Assert.Null(server.Failure);
			Flow flow = new Flow("Flow Service Template Test");
			flow.Id = SequentialGuid.NewGuid().ToString();
			// Text is the only input, so the method is invoked below with the user context
			// followed by this one string.
			flow.InputData = new[] { new DataDescription(typeof(string), "Text", false) };
			FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
			FlowStep replace = flow.AddStep(new FlowStep(new InvokeMethodStep(typeof(StringSteps).FullName, nameof(StringSteps.ReplaceText), null)) { Name = "Replace" });
			replace.AddInputMapping(new SelectValueInputMapping { InputDataName = "source", DataPath = "Text" });
			replace.AddInputMapping(new ConstantInputMapping { InputDataName = "toReplace", Value = "flow" });
			replace.AddInputMapping(new ConstantInputMapping { InputDataName = "replaceWith", Value = "service" });
			FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
			(end.WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[] { new EndStepDataDescription { Name = "Result", Type = new QuameVex(typeof(string)), FlowDataName = "Replace_Output" } };
			flow.AddStepConnection(start, "done", 0, replace, 0);
			flow.AddStepConnection(replace, "Done", 0, end, 0);
			// With these three properties set, saving asks for a service named System with a
			// method named ReplaceFlow.
			flow.GeneratedServiceName = "System";
			flow.GeneratedServiceMethodName = "ReplaceFlow";
			flow.GenerateService = true;

			DynamicORM orm = new DynamicORM();
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(system, flow.Id, "COMPONENTS FOLDER", flow.Name);
				ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(flow));
				orm.Store(registration);
				try
				{
					// The flow is saved through an edit session opened for this flow id, and only
					// after that save is the service registration looked up.
					FlowEditSession session = FlowEditService.Instance.OpenFlowForEditing(system, flow.Id);
					FlowEditService.Instance.SaveFlow(system, session.FlowSessionId);

					ServiceRegistration service = new ORM<ServiceRegistration>().Fetch("System");
					Assert.Equal("Decisions.API.ISystem", service.ServiceInterfaceName);
					// The implementation type name is read from the registration instead of being
					// built here.
					Type serviceType = TypeUtilities.FindTypeByFullName(service.ServiceImplementationName);
					MethodInfo method = serviceType.GetMethod("ReplaceFlow");
					// The method runs on a new instance with the system context first and the
					// input second, and "a flow run" comes back as "a service run".
					object result = method.Invoke(Activator.CreateInstance(serviceType), new object[] { system, "a flow run" });
					// The result's type is generated, so its properties are read by reflection:
					// OutcomeName holds the end step's name and Result holds its mapped output.
					Assert.Equal("Done", result.GetType().GetProperty("OutcomeName").GetValue(result));
					Assert.Equal("a service run", result.GetType().GetProperty("Result").GetValue(result));
				}
				finally
				{
					// The generated code is kept in the flow service generator's bucket under the
					// flow id, and it is removed before the registration is deleted.
					CodeBucketHelper.RemoveCodeBucketWithId(FlowServiceGenerator.CODE_BUCKET_NAME, flow.Id);
					orm.Delete(registration);
				}
			}
		}
	}
}
