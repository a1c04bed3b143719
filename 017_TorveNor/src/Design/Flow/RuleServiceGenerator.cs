/*
 * Generates a callable service from either a rule or a matrix rule, following the same
 * bucket-and-compile path as flow services. The constructor loads one of the two definitions
 * depending on isMatrixRule. The private properties read whichever one is set, so the rest of the
 * class works with either. GenerateService reserves the name, builds the method definition,
 * collects data type names, renders the rule service template, replaces the file in the rule
 * services bucket, compiles all buckets and notifies the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using System.IO;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Report;
using TorveNor.Utilities;
using NVelocity;
using TorveNor.Utilities.CodeGeneration;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
	[AutoRegisterMethodsOnClass(true, "")]
	public class RuleServiceGenerator : AbstractServiceGenerator
	{
		/// <summary>
		/// Bucket shared by generated rule services; each file is keyed by the rule id or the
		/// matrix rule id.
		/// </summary>
		public const string CODE_BUCKET_NAME = "GeneratedRuleServices";
		private readonly Rule rule;
		private readonly MatrixRule matrixRule;

		/// <summary>
		/// isMatrixRule picks which kind of definition to load and the other field stays null; the
		/// loader throws if the registration cannot be read as the chosen kind.
		/// </summary>
		public RuleServiceGenerator(string registrationId, bool isMatrixRule = false) : base(registrationId)
		{
			if (!isMatrixRule)
			{
				this.rule = LoadRuleDefinition(registrationId);
				this.matrixRule = null;
			}
			else
			{
				this.rule = null;
				this.matrixRule = LoadMatrixRuleDefinition(registrationId);
			}
		}

		/// <summary>
		/// These properties try the rule first and fall back to the matrix rule, so each yields the
		/// value of whichever definition is set. A matrix rule's Id is its MatrixRuleId, and its
		/// Name is always the fixed text "Matrix Rule".
		/// </summary>
		private string GeneratedServiceName => this.rule?.GeneratedServiceName ?? this.matrixRule?.GeneratedServiceName;
		private string GeneratedServiceMethodName => this.rule?.GeneratedServiceMethodName ?? this.matrixRule?.GeneratedServiceMethodName;
		private string Id => this.rule?.Id ?? this.matrixRule?.MatrixRuleId;
		private string Name => this.rule != null ? this.rule.Name : "Matrix Rule";
		private DataDescription[] InputData => this.rule?.InputData ?? this.matrixRule?.InputData;
		/// <summary>
		/// Matrix rule inputs are plain DataDescription entries, so each is converted with
		/// FlowInputDataDescription.Create to give the Name, Type and IsList values that
		/// CreateRuleServiceCodeDefinition reads.
		/// </summary>
		private FlowInputDataDescription[] Input => this.rule?.Input ?? this.matrixRule?.InputData?.Select(x => FlowInputDataDescription.Create(x)).ToArray();
		private OutcomeScenarioData[] OutcomeScenarios => this.rule?.OutcomeScenarios ?? this.matrixRule?.OutcomeScenarios;

		public override void GenerateService()
		{
			try
			{
				CodeBucketHelper.CheckNameReserved(this.Id, this.GeneratedServiceName, this.GeneratedServiceMethodName);
				// The shared service is ensured unconditionally here; no behavior option removes
				// it.
				CodeBucketHelper.EnsureSharedService(this.GeneratedServiceName);

				var serviceDefinition = this.CreateRuleServiceCodeDefinition();

				// Type names come from the input data and from every outcome's output data,
				// skipping null arrays, null entries and null types. Unlike flows, no "[]"
				// variants are added and duplicates are not removed.
				var dataTypesList = new List<string>();

				foreach (var flowInputData in this.InputData ?? new DataDescription[0])
				{
					if(flowInputData?.Type != null)
						dataTypesList.Add(flowInputData.Type.GetTypeName());
				}

				foreach (OutcomeScenarioData outcomeScenarioData in this.OutcomeScenarios ?? new OutcomeScenarioData[0])
				{
					if (outcomeScenarioData == null)
						continue;
					
					foreach (var data in outcomeScenarioData.OutputData ?? new DataDescription[0])
					{
						if (data?.Type != null)
							dataTypesList.Add(data.Type.GetTypeName());
					}
				}

				serviceDefinition.AllDataTypes = dataTypesList.ToArray();

				var code = GetServiceCode(serviceDefinition);
				var fileData = new CodeFileData(Id, Encoding.UTF8.GetBytes(code), typeof(ElementRegistration).FullName, Id);
				fileData.DependsOn = serviceDefinition.AllDataTypes;

				// Only the base bucket references are passed; no per-type assembly lookup is done
				// here.
				var references = new List<AbstractAssemblyReference>();
				references.AddRange(GetBucketReferences());

				// Removing the old file before the merge leaves one copy per rule id in the
				// bucket. The sync compile flag used by the flow generator is not set around this
				// update and build.
				CodeBucketHelper.RemoveCodeBucketWithId(CODE_BUCKET_NAME, Id);
				CodeBucketService.Instance.AddOrUpdateCodeBucket(
					UserContextHolder.GetCurrent(), CODE_BUCKET_NAME, new[] { fileData }, references.ToArray(),
					BucketUpdateType.Merge);
				
				CodeBucketHelper.BuildAndCompileAllCodeBuckets();

				NotifyUser();
			}
			catch (Exception ex)
			{
				// Every failure becomes one of two exceptions. An authorization
				// BusinessRuleException is thrown when the stack trace text names
				// UserNotAuthorizedException; otherwise a LoggedException embeds the full
				// exception. A BusinessRuleException message is not passed through as it is for
				// flows.
				log.Debug(ex, $"Error generating service for rule '{this.Id}'");
				if (ex.StackTrace.Contains("UserNotAuthorizedException"))
					throw new BusinessRuleException("Your user account is not authorized to create services.  Please contact your administrator.");
				else
					throw new LoggedException($"Error generating service for rule '{this.Id}' due to an error: {ex}");
			}
		}

		/// <summary>
		/// Same pop-up as for flows, but with the rule notification type and Id; matrix rules show
		/// "Matrix Rule" as the name.
		/// </summary>
		public override void NotifyUser()
		{
			Account account = UserContextHolder.GetCurrent().GetAccount();
			if (account != null)
			{
				var serviceUrl = PortalHelper.MakePortalUrl("/API/" + StringUtils.StripInvalidCharactersFromLanguageName(this.GeneratedServiceName), false);
				var message = new NotificationMessage("Rule Service Generated", $"Service '{serviceUrl}' generated for rule '{this.Name}'");
				message.ActionEntities = new EntityReportAction[]
				{
					new EntityReportAction(typeof(RuleServiceGenerateNotification), this.Id)
				};
				NotificationService.Instance.SendNotificationToAccount(UserContextHolder.GetCurrent(), account.AccountID, UserIdentifierType.AccountID, NotificationCommunicationType.PopUp, message);
			}
		}

		/// <summary>
		/// Both loaders read the registration with a new SystemUserContext and throw
		/// InvalidOperationException when nothing is stored or the object cannot be created as the
		/// requested type.
		/// </summary>
		private Rule LoadRuleDefinition(string registrationId)
		{
			var er = ConfigurationStorageService.GetInternal(new SystemUserContext(), registrationId, false);
			Rule rule = er?.CreateObject<Rule>();
			if (rule == null)
				throw new InvalidOperationException("Could not find rule definition.");
			return rule;
		}

		private MatrixRule LoadMatrixRuleDefinition(string registrationId)
		{
			var er = ConfigurationStorageService.GetInternal(new SystemUserContext(), registrationId, false);
			MatrixRule rule = er?.CreateObject<MatrixRule>();
			if (rule == null)
				throw new InvalidOperationException("Could not find matrix rule definition.");
			return rule;
		}

		/// <summary>
		/// The generated method takes userContext first, then one argument per input in order.
		/// </summary>
		private RuleServiceCodeDefinition CreateRuleServiceCodeDefinition()
		{
			List<DataDeclaration> args = new List<DataDeclaration>
			{
				new DataDeclaration() { DataType = typeof(AbstractUserContext).FullName, Name = "userContext" }
			};

			log.Debug("generating arguments for flow input data");

			foreach (var flowInputData in this.Input)
			{
				args.Add(new DataDeclaration()
				{
					Name = flowInputData.Name,
					DataType = GeneratorHelper.GetFullTypeName(flowInputData.Type.GetNativeType(), flowInputData.IsList),
					IsList = flowInputData.IsList
				});
			}

			// The return type is the first output of the first outcome scenario, when there is
			// one; if there are no outcomes, or the first outcome has an empty output array, it
			// falls back to Boolean.
			DataDescription returnDataDescription = null;

			//should just be a boolean or empty
			if(OutcomeScenarios != null && OutcomeScenarios.Length > 0 && OutcomeScenarios[0] != null && OutcomeScenarios[0].OutputData != null)
				returnDataDescription = OutcomeScenarios[0].OutputData.FirstOrDefault();

			var mainMethod = new CodeMethodDefinition()
			{
				Name = this.GeneratedServiceMethodName,
				Return = new DataDeclaration()
				{
					DataType = returnDataDescription == null ? "Boolean" : GeneratorHelper.GetFullTypeName(returnDataDescription)
				},
				Arguments = args.ToArray()
			};

			// AllDataTypes is left unset here and is filled in by GenerateService after this
			// returns.
			return new RuleServiceCodeDefinition()
			{
				Name = this.GeneratedServiceName,
				RuleId = this.Id,
				MainMethod = mainMethod,
			};
		}

		/// <summary>
		/// Exposes the definition to the template as "service", with a namespace derived from Id,
		/// which is the MatrixRuleId for matrix rules.
		/// </summary>
		public override string GetServiceCode(ServiceCodeDefinition serviceCodeDefinition)
		{
			VelocityContext context = new VelocityContext();
			context.Put("service", serviceCodeDefinition);
			context.Put("Namespace", CodeCompiler.BuildNamespaceForRegistrationId(this.Id));
			return TemplateGenerator.GetCodeFromTemplate(context, "TorveNor.Design.Flow.Template.RuleService.vm");
		}

		/// <summary>
		/// Adds only the rule id for the template; unlike the flow definition, it carries no
		/// outcomes or sync flag.
		/// </summary>
		public class RuleServiceCodeDefinition : ServiceCodeDefinition
		{
			public string RuleId { get; set; }
		}
	}
}
