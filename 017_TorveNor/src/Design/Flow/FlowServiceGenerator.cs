/*
 * Turns a stored flow definition into generated C# service source, then adds it to a code bucket
 * and compiles it. The constructor loads the flow by registration id. GenerateService validates
 * and reserves the service name and builds a FlowServiceCodeDefinition describing the method
 * signature and data types. It renders that through an NVelocity template, gathers assembly
 * references, replaces the flow's file in the bucket, compiles all buckets and notifies the
 * current account. Failures are logged at debug level and rethrown as BusinessRuleException or
 * LoggedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
	public class FlowServiceGenerator: AbstractServiceGenerator
	{
		/// <summary>
		/// Set once in the constructor and never null afterwards, because LoadFlowDefinition throws
		/// when no flow is found; every other method reads the flow from here.
		/// </summary>
		private readonly Flow flow;

		/// <summary>
		/// Bucket shared by all generated flow services; inside it each file is keyed by its flow
		/// id.
		/// </summary>
		public const string CODE_BUCKET_NAME = "GeneratedFlowServices";

		public FlowServiceGenerator(string registrationId): base(registrationId)
		{
			flow = LoadFlowDefinition(registrationId);
		}

		public override void GenerateService()
		{
			try
			{
				// An invalid name ends generation with only an info log, so nothing is reserved,
				// written or compiled and no notification is sent.
				if (StringUtils.IsInvalidFieldName(flow.GeneratedServiceName))
				{
					log.Info($"'{flow.GeneratedServiceName}' is not a valid service name for Flow {flow.Name}");
					return;
				}

				// Runs before any bucket change, so if the check throws, control goes to the catch
				// below with the bucket untouched.
				CodeBucketHelper.CheckNameReserved(flow.Id, flow.GeneratedServiceName, flow.GeneratedServiceMethodName);

				// When the flow behavior opts out, the shared service for this name is actively
				// removed rather than just not created.
				if (!flow.GetFlowBehavior().DoNotGenerateSharedService)
				{
					CodeBucketHelper.EnsureSharedService(flow.GeneratedServiceName);
				}
				else
				{
					CodeBucketHelper.RemoveSharedService(flow.GeneratedServiceName);
				}

				FlowServiceCodeDefinition serviceDefinition = CreateFlowServiceCodeDefinition();

				string code = GetServiceCode(serviceDefinition);
				log.Debug(code);

				// DependsOn receives the de-duplicated data type names gathered in
				// CreateFlowServiceCodeDefinition.
				var fileData = new CodeFileData(flow.Id, Encoding.UTF8.GetBytes(code), typeof(ElementRegistration).FullName, flow.Id);
				fileData.DependsOn = serviceDefinition.AllDataTypes;

				var references = new List<AbstractAssemblyReference>();
				references.AddRange(GetBucketReferences());
				// Each argument's type name is looked up case-insensitively in every loaded,
				// non-dynamic assembly. The file name of each defining assembly is added once,
				// skipping the assembly that currently holds generated code. For example, the
				// userContext argument resolves to the assembly that defines AbstractUserContext.
				if (serviceDefinition.MainMethod.Arguments != null)
				{
					foreach (DataDeclaration argument in serviceDefinition.MainMethod.Arguments)
					{
						foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !TypeUtilities.IsUnloadedAssembly(a)))
						{
							var currentAssemblyName = Path.GetFileName(asm.Location);
							Type argType = asm.GetType(argument.DataType, false, true);
							if(argType == null || argType.Assembly == TypeUtilities.CurrentGeneratedAssembly)
								continue;
							if(argType != null && !references.OfType<AssemblyNameReference>().Any(a => string.Equals(a.AssemblyName, currentAssemblyName)))
								references.Add(new AssemblyNameReference(currentAssemblyName));
						}
					}
				}

				// Output data types of each outcome add their defining assembly's file name in the
				// same way, skipping unloaded assemblies, the current generated assembly and names
				// already listed.
				foreach (OutcomeScenarioData outcome in serviceDefinition.Outcomes)
				{
					if (outcome.OutputData != null)
					{
						foreach (DataDescription dd in outcome.OutputData)
						{
							var typeAssemblyName = Path.GetFileName(dd.Type.GetNativeType().Assembly.Location);
							if (!TypeUtilities.IsUnloadedAssembly(dd.Type.GetNativeType().Assembly) && dd.Type.GetNativeType().Assembly != TypeUtilities.CurrentGeneratedAssembly && !references.OfType<AssemblyNameReference>().Any(a => string.Equals(a.AssemblyName, typeAssemblyName)))
							{
								references.Add(new AssemblyNameReference(typeAssemblyName));
							}
						}
					}
				}
				
				// The sync compile flag is reset in finally, so a throw during removal, update or
				// build cannot leave it set to true.
				try
				{
					//force all generated code during this insert to compile at the end
					CodeBucketHelper.ForceCompileAndLoadAssemblyInSync = true;
					// The flow's old file is removed before the merge, so the merge adds this
					// flow's file without an older copy beside it.
					CodeBucketHelper.RemoveCodeBucketWithId(CODE_BUCKET_NAME, flow.Id);
					CodeBucketService.Instance.AddOrUpdateCodeBucket(
						UserContextHolder.GetCurrent(), CODE_BUCKET_NAME, new[] { fileData }, references.ToArray(),
						BucketUpdateType.Merge);

					CodeBucketHelper.BuildAndCompileAllCodeBuckets();
				}
				finally
				{
					//return to bucket default
					CodeBucketHelper.ForceCompileAndLoadAssemblyInSync = false;
				}

				// Reached only when compilation returned without throwing.
				NotifyUser();
			}
			catch (Exception ex)
			{
				log.Debug(ex, $"Error generating service for flow '{flow.Id}'");
				// Business rule errors keep their message, unless the stack trace text mentions
				// UserNotAuthorizedException, in which case an authorization notice replaces it.
				// Any other exception becomes a LoggedException whose message embeds the full
				// exception text.
				if (ex is BusinessRuleException)
				{
					if (ex.StackTrace.Contains("UserNotAuthorizedException"))
						throw new BusinessRuleException("Your user account is not authorized to create services.  Please contact your administrator.");
					else
						throw new BusinessRuleException(ex.Message, ex);
				}
				else
				{
					throw new LoggedException($"Error generating service for flow '{flow.Id}' due to an error: {ex}");
				}
			}
		}


		/// <summary>
		/// Exposes the definition to the template as "service", together with a namespace derived
		/// from the flow id.
		/// </summary>
		public override string GetServiceCode(ServiceCodeDefinition serviceCodeDefinition)
		{
			VelocityContext context = new VelocityContext();
			context.Put("service", serviceCodeDefinition);
			context.Put("Namespace", CodeCompiler.BuildNamespaceForRegistrationId(flow.Id));
			return TemplateGenerator.GetCodeFromTemplate(context, "TorveNor.Design.Flow.Template.FlowService.vm");
		}



		/// <summary>
		/// Sends a pop-up only when the current user context has an account. The message carries
		/// the portal API address, built from the service name with invalid characters stripped,
		/// plus an action entity pointing back to this flow.
		/// </summary>
		public override void NotifyUser()
		{
			Account account = UserContextHolder.GetCurrent().GetAccount();
			if (account != null)
			{
				var serviceUrl = PortalHelper.MakePortalUrl("/API/" + StringUtils.StripInvalidCharactersFromLanguageName(flow.GeneratedServiceName), false);
				var message = new NotificationMessage("Flow Service Generated", $"Service '{serviceUrl}' generated for flow '{flow.Name}'");
				message.ActionEntities = new EntityReportAction[]
				{
					new EntityReportAction(typeof(FlowServiceGenerateNotification), this.flow.Id)
				};
				NotificationService.Instance.SendNotificationToAccount(UserContextHolder.GetCurrent(), account.AccountID, UserIdentifierType.AccountID, NotificationCommunicationType.PopUp, message);
			}
		}

		/// <summary>
		/// Reads the registration with a new SystemUserContext rather than the current user's
		/// context; a missing registration or one that yields no Flow throws.
		/// </summary>
		private Flow LoadFlowDefinition(string registrationId)
		{
			var er = ConfigurationStorageService.GetInternal(new SystemUserContext(), registrationId, false);
			Flow flow = er == null ? null : er.CreateObject<Flow>();
			if (flow == null)
				throw new InvalidOperationException("Could not find flow definition.");
			return flow;
		}

		/// <summary>
		/// The generated method takes userContext first, then one argument per flow input in order,
		/// with list inputs getting a list type name. Sync flows return a type named after the
		/// service plus "Result" (service Orders gives OrdersResult); other flows return String.
		/// </summary>
		private FlowServiceCodeDefinition CreateFlowServiceCodeDefinition()
		{
			List<DataDeclaration> args = new List<DataDeclaration>
			{
				new DataDeclaration() { DataType = typeof(AbstractUserContext).FullName, Name = "userContext" }
			};

			log.Debug("generating arguments for flow input data");

			foreach (var flowInputData in flow.Input)
			{
				args.Add(new DataDeclaration()
				{
					Name = flowInputData.Name,
					DataType = GeneratorHelper.GetFullTypeName(flowInputData.Type.GetNativeType(), flowInputData.IsList),
					IsList = flowInputData.IsList
				});
			}

			var mainMethod = new CodeMethodDefinition()
			{
				Name = flow.GeneratedServiceMethodName,
				Return = new DataDeclaration()
				{
					DataType = flow.IsSync(false) ? $"{flow.GeneratedServiceName}Result" : "String"
				},
				Arguments = args.ToArray()
			};

			// Type names come from InputData and from every outcome's output data, each added both
			// plain and with "[]", with null names skipped and duplicates removed. An input of
			// type Customer therefore adds both Customer and Customer[].
			var dataTypesList = new List<string>();

			if (flow.InputData != null)
			{
				dataTypesList.AddRange(flow.InputData.Where(id => id.Type.GetTypeName() != null).Select(id => id.Type.GetTypeName()));
				dataTypesList.AddRange(flow.InputData.Where(id => id.Type.GetTypeName() != null).Select(id => id.Type.GetTypeName() + "[]"));
			}


			foreach (OutcomeScenarioData outcomeScenarioData in flow.OutcomeScenarios)
			{
				if (outcomeScenarioData.OutputData != null && outcomeScenarioData.OutputData.Length > 0)
				{
					dataTypesList.AddRange(outcomeScenarioData.OutputData.Where(id => id.Type.GetTypeName() != null).Select(id => id.Type.GetTypeName()));
					dataTypesList.AddRange(outcomeScenarioData.OutputData.Where(id => id.Type.GetTypeName() != null).Select(id => id.Type.GetTypeName() + "[]"));
				}
			}

			return new FlowServiceCodeDefinition()
			{
				Name = flow.GeneratedServiceName,
				FlowId = flow.Id,
				IsSync = flow.IsSync(false),
				Outcomes = flow.OutcomeScenarios,
				MainMethod = mainMethod,
				AllDataTypes = dataTypesList.Distinct().ToArray()
			};
		}

		/// <summary>
		/// Adds the flow id and sync flag for the template. Outcomes returns an empty array instead
		/// of null, so the outcome loop in GenerateService needs no null check on the array.
		/// </summary>
		public class FlowServiceCodeDefinition : ServiceCodeDefinition
		{
			public string FlowId { get; set; }
			public bool IsSync { get; set; }
			private OutcomeScenarioData[] outcomes;
			public OutcomeScenarioData[] Outcomes
			{
				get => outcomes ?? new OutcomeScenarioData[0];
				set => outcomes = value;
			}
		}
	}
}
