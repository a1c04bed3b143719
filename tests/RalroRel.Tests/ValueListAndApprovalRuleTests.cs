using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.DataStructure;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Approvals;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class ValueListAndApprovalRuleTests
	{
		private readonly ServerFixture server;
		private readonly string baseUrl = Settings.GetSettings().PortalBaseUrl;

		public ValueListAndApprovalRuleTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A value list defined through DataStructureService is generated as an enum into the data
		/// structures' code bucket and compiled; a structure with a member of that value list stores
		/// an instance whose value reads back. A value list without values, or with a value twice, is refused.
		/// </summary>
		[Fact]
		public void AValueListIsCompiledAndAStructureMemberOfItStoresAValue()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string name = "Colour" + Guid.NewGuid().ToString("N").Substring(0, 8);
				EnumDataType values = new EnumDataType { DataTypeNameSpace = "ValueListAndApprovalRule", DataTypeName = name, EntityFolderID = "COMPONENTS FOLDER", EnumValues = new[] { "Red", "Green" } };
				DataStructureService.Instance.AddEnumStructureObj(system, values);
				Type enumType = TypeUtilities.FindTypeByFullName(values.DataTypeFullName, true);
				Assert.Equal(new[] { "Red", "Green" }, Enum.GetNames(enumType));

				DefinedDataStructure structure = new DefinedDataStructure { DataTypeNameSpace = "ValueListAndApprovalRule", DataTypeName = name + "Car", EntityFolderID = "COMPONENTS FOLDER" };
				structure.Children = new[] { new DefinedDataTypeDataMember { RelationshipName = "Colour", RelatedToDataType = values.DataTypeFullName } };
				DataStructureService.Instance.AddDataStructure(system, structure);
				Type type = TypeUtilities.FindTypeByFullName(structure.DataTypeFullName, true);
				object car = Activator.CreateInstance(type);
				type.GetProperty("Colour").SetValue(car, Enum.Parse(enumType, "Green"));
				Type dataService = type.Assembly.GetType(structure.DataTypeFullName + "DataService");
				object id = dataService.GetMethod("Save" + structure.DataTypeName).Invoke(null, new[] { car });
				object stored = dataService.GetMethod("Get" + structure.DataTypeName).Invoke(null, new[] { id });
				Assert.Equal("Green", type.GetProperty("Colour").GetValue(stored).ToString());

				EnumDataType empty = new EnumDataType { DataTypeNameSpace = "ValueListAndApprovalRule", DataTypeName = name + "None", EntityFolderID = "COMPONENTS FOLDER" };
				BusinessRuleException refused = Assert.Throws<BusinessRuleException>(() => DataStructureService.Instance.AddEnumStructureObj(system, empty));
				Assert.Contains("one list value", refused.Message);
				empty.EnumValues = new[] { "Red", "Red" };
				Assert.Contains("can not have duplicates", Assert.Throws<BusinessRuleException>(() => DataStructureService.Instance.AddEnumStructureObj(system, empty)).Message);
			}
		}

		/// <summary>
		/// /REST/ApprovalService/CreateApprovalDataRule makes a hidden rule with the inputs given; an
		/// approval chain's level gets its rule through /REST/ApprovalChainEntityService/CreateLevelRule
		/// (the chain edited in an editing context), named after the chain and read as text; both rules
		/// run (a level whose rule holds is valid). A level without an id is refused.
		/// </summary>
		[Fact]
		public void AnApprovalDataRuleAndALevelRuleAreCreated()
		{
			Assert.Null(server.Failure);
			using (UserContextHolder.Register(new SystemUserContext()))
			using (HttpClient client = new HttpClient())
			{
				string session = Login(client);
				string ruleName = "Approval Rule " + Guid.NewGuid();
				string answer = Call(client, session, "ApprovalService/CreateApprovalDataRule", new { folderId = "COMPONENTS FOLDER", ruleName, ruleTemplateId = (string)null, inputData = new[] { new { Name = "Amount", CanBeNull = true } } });
				string ruleId = JsonDocument.Parse(answer).RootElement.GetProperty("CreateApprovalDataRuleResult").GetString();
				ElementRegistration registration = new ORM<ElementRegistration>().Fetch(ruleId);
				Assert.True(registration.Hidden);
				Rule rule = registration.CreateObject<Rule>();
				Assert.IsType<DefaultRuleWithFixedInputDataBehavior>(rule.GetRuleBehavior());
				Assert.Equal("Amount", Assert.Single(rule.Input).Name);

				ApprovalChainEntity chain = new ApprovalChainEntity { EntityName = "Chain " + Guid.NewGuid(), EntityFolderID = "COMPONENTS FOLDER" };
				string context = ContextProviderRegistration.RegisterContext(new ReflectionContextProvider(chain));
				answer = Call(client, session, "ApprovalChainEntityService/CreateLevelRule", new { dto = new { EditingContext = context, Path = new[] { "Levels" }, LevelId = "L1", Level = 1, FolderId = "COMPONENTS FOLDER" } });
				string levelRuleId = JsonDocument.Parse(answer).RootElement.GetProperty("CreateLevelRuleResult").GetString();
				Assert.Equal(chain.ApprovalChainEntityID + ".L1", levelRuleId);
				Assert.Equal(chain.EntityName + " 1", new ORM<ElementRegistration>().Fetch(levelRuleId).EntityName);
				Assert.Contains("if", Call(client, session, "ApprovalChainEntityService/GetRuleAsText", new { ruleId = levelRuleId }));
				Assert.True(new ApprovalData { RuleId = levelRuleId }.IsLevelValid());
				Assert.Equal(true, RuleEngine.RunRule(ruleId, new[] { new DataPair("Amount", 5) }));

				HttpResponseMessage refused = Post(client, session, "ApprovalChainEntityService/CreateLevelRule", new { dto = new { EditingContext = context, Path = new[] { "Levels" }, Level = 2 } });
				Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
				Assert.Contains("LevelId cannot be empty", refused.Content.ReadAsStringAsync().Result);
			}
		}

		/// <summary>
		/// A simple validation rule made for an entity from the template of a data returning rule is
		/// a logical rule, as the validation that runs it reads a true or false result.
		/// </summary>
		[Fact]
		public void ASimpleValidationRuleFromADataRuleTemplateIsALogicalRule()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				Folder folder = new Folder(SequentialGuid.NewGuid().ToString(), "Validation Rule Test " + Guid.NewGuid(), "COMPONENTS FOLDER")
				{
					ExtensionData = new EntityActionsFolderExtention { TypeName = typeof(ApprovalChainEntity).FullName },
					FolderBehaviorType = typeof(EntityActionsFolderBehavior).FullName
				};
				folder.Store();
				try
				{
					Rule template = new Rule { Id = SequentialGuid.NewGuid().ToString(), Name = "Data Rule", RuleType = RuleType.DataReturnRule };
					ConfigurationStorageService.Instance.CreateRuleWithId(system, template.Id, folder.FolderID, template.Name);
					ConfigurationStorageService.Instance.SaveWithHistory(system, ConfigurationStorageService.Instance.GetByID(system, template.Id), ObjectGraphSerializer.Serialize(template), null, null);
					string id = EntityActionsFolderService.Instance.CreateEntityValidationSimpleRule(system, folder.FolderID, "Simple Rule", template.Id);
					Assert.Equal(RuleType.LogicalRule, ConfigurationStorageService.GetInternal(system, id).CreateObject<Rule>().RuleType);
				}
				finally
				{
					FolderService.Instance.DeleteFolder(system, folder.FolderID, false);
				}
			}
		}

		private HttpResponseMessage Post(HttpClient client, string session, string serviceMethod, object body)
		{
			return client.PostAsync(baseUrl + "/REST/" + serviceMethod + "?SessionId=" + session + "&outputtype=JSON", new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")).Result;
		}

		private string Call(HttpClient client, string session, string serviceMethod, object body)
		{
			HttpResponseMessage answer = Post(client, session, serviceMethod, body);
			string text = answer.Content.ReadAsStringAsync().Result;
			Assert.True(answer.IsSuccessStatusCode, text);
			return text;
		}

		private string Login(HttpClient client)
		{
			string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
			return JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
		}
	}
}
