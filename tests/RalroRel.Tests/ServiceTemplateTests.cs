/*
 * Checks the services generated for elements saved with a service option: a rule, a matrix rule
 * and a report each get a class Decisions.API.<name> that is found by reflection. Each test stores
 * the element, triggers generation the way its designer or action does, and then inspects or
 * invokes the generated method. In finally it removes the code bucket, the shared service and the
 * registration, so later runs start clean. Service names carry the element id without dashes,
 * which makes them unique per run.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// The services the platform generates for a rule and a report that are saved as an API: the generated
	/// method joins the service Decisions.API.&lt;name&gt; and runs the element.
	/// </summary>
	[Collection("Server")]
	public class ServiceTemplateTests
	{
		private readonly ServerFixture server;

		public ServiceTemplateTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A rule (input "Number" greater than 10) saved in the rule designer with "Create Service" on: its
		/// method in the generated service runs the rule.
		/// </summary>
		[Fact]
		public void ARuleSavedAsAServiceRunsThroughItsGeneratedMethod()
		{
			Assert.Null(server.Failure);
			Rule rule = new Rule();
			rule.Id = SequentialGuid.NewGuid().ToString();
			rule.Name = "Service Template Test Rule";
			// The decimal input becomes the generated method's parameter after the user context,
			// as the invocations below pass it.
			rule.InputData = new[] { new DataDescription(typeof(decimal), "Number", false) };
			RuleStep greaterThan = new RuleStep(new InvokeMethodRuleStep(typeof(NumberSteps).FullName, nameof(NumberSteps.GreaterThan), "Greater Than"));
			// The step is placed under the rule's root group and anchored on a copy of the Number
			// input.
			greaterThan.ParentGroupId = rule.GetRootStep().Id;
			greaterThan.AnchorData = rule.InputData[0].CloneData();
			rule.AddStep(greaterThan);
			// Number feeds the step's first operand by path and the constant 10 feeds value2, so
			// the rule reads Number > 10.
			greaterThan.SetMappingByPath("Number");
			greaterThan.AddInputMapping(new ConstantInputMapping { InputDataName = "value2", Value = 10m });
			string serviceName = "RuleTemplateTest" + rule.Id.Replace("-", "");
			rule.GenerateService = true;
			rule.GeneratedServiceName = serviceName;
			rule.GeneratedServiceMethodName = "IsOverTen";

			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateRuleWithId(new SystemUserContext(), rule.Id, "COMPONENTS FOLDER", rule.Name);
				ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(rule));
				// The registration is created first and its serialized rule stored separately, so
				// the edit session opened below loads the rule with its service settings.
				orm.Store(registration);
				try
				{
					RuleEditSession session = RuleEditService.Instance.OpenRuleForEditing(new SystemUserContext(), rule.Id);
					// Saving through a rule edit session, as the designer does, is the step this
					// test relies on to generate the service.
					RuleEditService.Instance.SaveRule(new SystemUserContext(), session.RuleSessionId);

					Type service = TypeUtilities.FindTypeByFullName("Decisions.API." + serviceName);
					Assert.NotNull(service);
					object instance = Activator.CreateInstance(service);
					// 15 > 10 gives true and 5 > 10 gives false; the boxed bool returned by Invoke
					// is compared with Assert.Equal.
					Assert.Equal(true, service.GetMethod("IsOverTen").Invoke(instance, new object[] { new SystemUserContext(), 15m }));
					Assert.Equal(false, service.GetMethod("IsOverTen").Invoke(instance, new object[] { new SystemUserContext(), 5m }));
				}
				finally
				{
					// The rule's code is removed from the rule generator's bucket by rule id, and
					// its service is removed by its own name.
					CodeBucketHelper.RemoveCodeBucketWithId(RuleServiceGenerator.CODE_BUCKET_NAME, rule.Id);
					CodeBucketHelper.RemoveSharedService(serviceName);
					orm.Delete((ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId));
				}
			}
		}

		/// <summary>
		/// A matrix rule (input "Number") saved in the matrix rule designer with "Create Service" on: the
		/// generated service holds its method.
		/// </summary>
		[Fact]
		public void AMatrixRuleSavedAsAServiceGetsItsGeneratedMethod()
		{
			Assert.Null(server.Failure);
			string id = SequentialGuid.NewGuid().ToString();
			MatrixRule matrixRule = new MatrixRule(id) { Name = "Service Template Test Matrix Rule" };
			// The input is declared as placeholder data, named Number and typed by a decimal
			// DataDescription.
			matrixRule.InputDataDefinitions = new[] { new PlaceholderData(new DataDescription(typeof(decimal), "Number", false).Type, "Number", false) };
			string serviceName = "MatrixRuleTemplateTest" + id.Replace("-", "");
			matrixRule.GenerateService = true;
			matrixRule.GeneratedServiceName = serviceName;
			matrixRule.GeneratedServiceMethodName = "Decide";

			DynamicORM orm = new DynamicORM();
			// The designer's client event session, which the edit session registers with.
			SystemUserContext system = new SystemUserContext { ClientEventSessionId = Guid.NewGuid().ToString() };
			using (UserContextHolder.Register(system))
			{
				ClientEventsService.Instance.RegisterSession(system, system.ClientEventSessionId);
				// Unlike in the rule test, the registration and its serialized matrix rule are
				// saved in one call.
				ConfigurationStorageService.Instance.SaveWithConfigurationData(system, new ElementRegistration
				{
					EntityFolderID = "COMPONENTS FOLDER",
					ComponentRegistrationId = id,
					ElementAttribute = new[] { ElementType.MatrixRule },
					EntityName = matrixRule.Name
				}, ObjectGraphSerializer.Serialize(matrixRule));
				try
				{
					string sessionId = MatrixRuleEditService.Instance.StartEditSession(system, id).SessionId;
					// The service is compiled and loaded at once, not by the job a designer's session queues.
					CodeBucketHelper.ForceCompileAndLoadAssemblyInSync = true;
					MatrixRuleEditService.Instance.SaveMatrixRule(system, sessionId);

					Type service = TypeUtilities.FindTypeByFullName("Decisions.API." + serviceName);
					Assert.NotNull(service);
					// Only the signature is checked: a user context followed by the decimal
					// Number, in that order.
					Assert.Equal(new[] { typeof(AbstractUserContext), typeof(decimal) }, service.GetMethod("Decide").GetParameters().Select(p => p.ParameterType));
				}
				finally
				{
					// The flag is static, so it is reset even when an assertion fails, keeping it
					// from affecting later tests.
					CodeBucketHelper.ForceCompileAndLoadAssemblyInSync = false;
					CodeBucketHelper.RemoveCodeBucketWithId(RuleServiceGenerator.CODE_BUCKET_NAME, id);
					CodeBucketHelper.RemoveSharedService(serviceName);
					orm.Delete((ElementRegistration)orm.Fetch(typeof(ElementRegistration), id));
				}
			}
		}

		/// <summary>
		/// A report over the accounts (email address column) with a run API, regenerated as its "Regenerate
		/// Reports Run Service and Steps" action does: its method in the generated service returns the rows as
		/// the report's data type, one of them the administrator's.
		/// </summary>
		[Fact]
		public void AReportWithARunApiRunsThroughItsGeneratedMethod()
		{
			Assert.Null(server.Failure);
			ReportDefinition report = new ReportDefinition { ReportName = "Service Template Test Accounts" };
			// The account data source is loaded by its assembly-qualified name; throwOnError set
			// to true makes a missing type fail here.
			IReportFilter dataSource = (IReportFilter)Activator.CreateInstance(Type.GetType("TorveNor.Services.Core.ReportService.AccountFilters.AccountDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", true));
			dataSource.Report = report;
			report.AddFilter(dataSource, false);
			// A null result would mean the email_address column was not added to the report.
			Assert.NotNull(report.AddColumn("email_address"));
			string reportId = SequentialGuid.NewGuid().ToString();
			string suffix = reportId.Replace("-", "");
			report.GenerateRunApi = true;
			report.GeneratedServiceName = "ReportTemplateTest" + suffix;
			report.GeneratedReportApiName = "ListAccounts";
			// The same suffix makes both the service name and the data type name unique per run.
			report.GeneratedDataTypeName = "AccountRow" + suffix;

			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateReportWithId(new SystemUserContext(), reportId, "COMPONENTS FOLDER", report.ReportName);
				ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(report));
				orm.Store(registration);
				try
				{
					// Regeneration is called directly, as the report's regenerate action does,
					// instead of through a designer save.
					ReportServiceGenerator.ReGenerateCode(elementId);

					Type service = TypeUtilities.FindTypeByFullName("Decisions.API." + report.GeneratedServiceName);
					Assert.NotNull(service);
					// The result is cast to Array so that its element type, the generated data
					// type, can be checked.
					Array rows = (Array)service.GetMethod("ListAccounts").Invoke(Activator.CreateInstance(service), new object[] { new SystemUserContext(), null });
					// The generated row type lives in the Reports namespace, for example
					// Reports.AccountRow followed by the suffix.
					Assert.Equal("Reports." + report.GeneratedDataTypeName, rows.GetType().GetElementType().FullName);
					// The row type is only known at run time, so every property of each row is
					// read by reflection to find the login account's address.
					Assert.Contains(rows.Cast<object>(), row => row.GetType().GetProperties().Any(property => "admin@vendor.example".Equals(property.GetValue(row))));
				}
				finally
				{
					// ReportRemoved clears the report's generated code before its shared service
					// and registration are removed.
					ReportServiceGenerator.ReportRemoved(elementId);
					CodeBucketHelper.RemoveSharedService(report.GeneratedServiceName);
					orm.Delete((ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId));
				}
			}
		}
	}
}
