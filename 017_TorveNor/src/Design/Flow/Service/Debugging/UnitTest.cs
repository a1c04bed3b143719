/*
 * Models a stored unit test that sits in a folder and keeps its test data in ExtensionData as an
 * AbstractUnitTestData. It also offers UI actions to copy the test, edit it, run it, or run every
 * test for its target element registration. That target id comes from ForElementRegistrationId, or
 * else from the folder id with ".unittestfolder" removed. BeforeSave fills the field in that way
 * when it is empty, and renames the linked rule and flow registrations to follow this test's name.
 * Export returns those linked registrations, and cloning gives a new Id, optionally under another
 * owner.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Report;
using System;

namespace TorveNor.Design.Flow.Service.Debugging
{
    [DataContract]
    [Exportable]
    [Writable]
    [CategoryInDialog(new[] { "Unit Test Data" }, Collapsed = false, InDialog = false)]
    public class UnitTest : AbstractFolderEntity, IExportable, ICloneable
    {
        // One instance shared by all tests; TestResult reads through it using this test's Id as
        // the key.
        static ORM<UnitTestResult> unitTestResultORM = new ORM<UnitTestResult>();

        [PropertyHidden]
        [ORMPrimaryKeyField]
        [DataMember]
        [WritableValue]
        public string Id { get; set; }

        [PropertyHidden]
        public override string EntityName
        {
            get
            {
                // When no base name is stored but DisplayName was set, the display value becomes
                // the base name and Store is called, so merely reading this property can persist
                // the entity.
                if (string.IsNullOrEmpty(base.EntityName) && !string.IsNullOrEmpty(display))
                {
					base.EntityName = display;
                    Store();
                }
                // The prefix is added only to the returned value; base.EntityName itself is not
                // changed here.
                if (Invalid)
                {
                    return "[Invalid] " + base.EntityName;
                }
                // A stored name that still carries the prefix is stripped and written back, e.g.
                // "[Invalid] Sum check" becomes "Sum check".
                if (base.EntityName.StartsWith("[Invalid] "))
                {
                    this.EntityName = base.EntityName.Replace("[Invalid] ", "");
                }
                return base.EntityName;
            }
            set
            {
				base.EntityName = value;
            }
        }
        
		// Backing value for DisplayName; while it is null, DisplayName falls back to the base
		// entity name.
		private string display;

        [PropertyHidden]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        [PropertyClassification(new[] { "Unit Test Data" }, 0)]
        [ORMField]
        [DataMember]
        [WritableValue]
        public string DisplayName
        {
            get
            {
                // Fixes issue where it doesn't save (viewing in UI before having property set after refresh)
                return display ?? base.EntityName;
            }
            set
            {
                // Assigning DisplayName also overwrites the base entity name, so after this setter
                // the two are equal.
                display = value;
				base.EntityName = value;
            }
        }

        [ORMField]
        [DataMember]
        [WritableValue]
        [PropertyHidden]
        public string ForElementRegistrationId { get; set; }

        // Another name for ExtensionData; the actions below cast it to AbstractUnitTestData or
        // test it against its subtypes.
        [PropertyHidden]
        [PropertyClassification(new[] { "Unit Test Data" }, 1)]
        public AbstractEntityExtensionData UnitTestData
        {
            get => ExtensionData;
            set => ExtensionData = value;
        }
        
		// Read by the EntityName getter, which prefixes the returned name with "[Invalid] " while
		// this is true.
		[PropertyHidden]
		public bool Invalid { get; set; }
        
        // Copy is always offered; edit, run, run-all and edit-target are added only when a target
        // registration id resolves. Order puts the run actions at 0, edit at 2 and copy at 3.
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var actions = new List<BaseActionType>();
            actions.Add(new GetStringAction("Copy", "", new InvokeServiceParamMethod<string>(HandleCopyTestAction), "Copy Test", "New Name", "", GetTextType.ShortText)
            {
                Order = 3,
                OkActionName = "CREATE COPY",
                CancelActionName = null,
                DisplayType = ActionDisplayType.Primary,
                RefreshScope = ActionRefreshScope.OwningFolder
            });
            var elementRegistrationId = this.GetElementRegistrationId();
            if (!string.IsNullOrEmpty(elementRegistrationId))
            {
                // When editing finishes, a refresh event for the unit-test report key is sent to
                // the current user's account.
                actions.Add(new EditUserProviderAction("Edit Unit Test", "", "", GetContextProviderForUnitTest, (_) =>
                {
                    ClientEventsService.SendEvent(userContext.GetAccount().AccountID, RefreshReportMessage.ReportRefreshEventId, new RefreshReportByKeysMessage()
                    {
                        Keys = new[] { UnitTestHelper.UNIT_TEST_REPORT_REFRESH_KEY }
                    });
                }, null)
                {
                    Order = 2,
					DisplayType = ActionDisplayType.Primary,
					RefreshScope = ActionRefreshScope.OwningFolder
                });
                
                actions.Add(new SimpleAction("Run Test", null, () =>
                {
                    ((UnitTestData as AbstractUnitTestData)).RunTest();
                    UnitTestHelper.ClearCache();
                    ClientEventsService.SendEvent(userContext.GetAccount().AccountID, RefreshReportMessage.ReportRefreshEventId, new RefreshReportByKeysMessage()
                    {
                        Keys = new[] { UnitTestHelper.UNIT_TEST_REPORT_REFRESH_KEY }
                    });
                })
                {
                    Order = 0,
                    DisplayType = ActionDisplayType.Primary,
                    RefreshScope = ActionRefreshScope.Self
                });
                // The subtype checks run in sequence and the last match wins; with no match type
                // stays null and the label becomes just "Run All Tests For ".
                string type = null;
                if (UnitTestData is FlowUnitTestData) { type = "Flow"; }
                if (UnitTestData is RuleUnitTestData) { type = "Rule"; }
                if (UnitTestData is MatrixRuleUnitTestData) { type = "Matrix"; }
                
                actions.Add(new SimpleAction("Run All Tests For " + type, null, () =>
                {
                    var orm = new ORM<ElementRegistration>();
                    // The registration is fetched again by the resolved id when the action runs,
                    // not when the action is built.
                    var elementReg = (orm).Fetch(elementRegistrationId);
                    UnitTestHelper.ExecuteAllUnitTestForElementRegistration(userContext, elementReg);
                    UnitTestHelper.ClearCache();
                    ClientEventsService.SendEvent(userContext.GetAccount().AccountID, RefreshReportMessage.ReportRefreshEventId, new RefreshReportByKeysMessage()
                    {
                        Keys = new[] { UnitTestHelper.UNIT_TEST_REPORT_REFRESH_KEY }
                    });
                })
                {
                    Order = 0,
                    DisplayType = ActionDisplayType.Primary,
                    RefreshScope = ActionRefreshScope.Self
                });
                // The test data supplies its own edit-target action, appended last.
                actions.Add((UnitTestData as AbstractUnitTestData).GetEditTargetAction());
            }
            return actions.ToArray();
        }

        internal IContextProvider GetContextProviderForUnitTest()
        {            
            // Looks the registration up through configuration storage with the current user
            // context; if it is absent, the exception carries the id that was sought.
            var reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), GetElementRegistrationId());
            if (reg == null)
            {
                throw new ElementRegistrationNotFoundException()
                {
                    ElementRegistrationId = GetElementRegistrationId()
                };
            }
            return UnitTestHelper.GetContextProviderForUnitTest(MappingContext.CreateFromRegistration(reg), this, UnitTestData as AbstractUnitTestData, true);
        }


        
        // ForElementRegistrationId wins when set; otherwise a folder id such as
        // "abc.unittestfolder" yields "abc"; any other folder yields null.
        internal string GetElementRegistrationId()
        {
            if (!string.IsNullOrEmpty(ForElementRegistrationId)) return ForElementRegistrationId;
            if (EntityFolderID.Contains(".unittestfolder"))
            {
                return EntityFolderID.Replace(".unittestfolder", "");
            }
            return null;
        }

        // An empty or null answer creates nothing; otherwise the clone keeps this test's folder
        // and owner, gets a new Id, takes the answer as both names, and is stored.
        private void HandleCopyTestAction(AbstractUserContext usercontext, string entityid, string answer)
        {
            if (string.IsNullOrEmpty(answer))
            {
                return;
            }
            var test = CloneUnitTest();
            test.DisplayName = answer;
            test.EntityName = answer;
            test.Store();

        }

        // Renames the linked rule and flow registrations to "<name> Unit Test Rule" and "<name>
        // Flow As Inputs", storing each only when its name differs. If Invalid is true,
        // this.EntityName includes the "[Invalid] " prefix, and so will those names.
        public override void BeforeSave()
        {
            string ruleId = null;
            string flowId = null;
            if (ExtensionData is AbstractUnitTestData)
            {
                var unitTestData = this.GetExtensionData<AbstractUnitTestData>();
                ruleId = unitTestData.RunUnitTestRuleId;
                flowId = unitTestData.FlowAsDataSourceId;
            }
            
            if (!String.IsNullOrEmpty(ruleId))
            {
                var orm = new ORM<ElementRegistration>();
                var elementReg = orm.Fetch(ruleId);
                if (elementReg != null && elementReg.EntityName != this.EntityName + " Unit Test Rule")
                {
                    elementReg.EntityName = this.EntityName + " Unit Test Rule";
                    orm.Store(elementReg, false, false, "entity_name");
                }
            }

            if (!String.IsNullOrEmpty(flowId))
            {
                var orm = new ORM<ElementRegistration>();
                var elementReg = orm.Fetch(flowId);
                if (elementReg != null && elementReg.EntityName != this.EntityName + " Flow As Inputs")
                {
                    elementReg.EntityName = this.EntityName + " Flow As Inputs";
                    orm.Store(elementReg, false, false, "entity_name");
                }
            }
            
            // Fills the owner id from the folder before the base save, so later reads no longer
            // depend on the folder id.
            if (string.IsNullOrEmpty(this.ForElementRegistrationId))
            {
                ForElementRegistrationId = GetElementRegistrationId();
            }
            base.BeforeSave();
        }

        // The passed entities are not used; the result holds at most two registrations, rule first
        // then flow, skipping unset ids and registrations that are not found.
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            var returnValue = new List<IORMEntity>();
            var unitTestData = this.GetExtensionData<AbstractUnitTestData>();
            var orm = new ORM<ElementRegistration>();
            if (!String.IsNullOrEmpty(unitTestData?.RunUnitTestRuleId))
            {
                var ele = orm.Fetch(unitTestData.RunUnitTestRuleId);
                if (ele != null)
                {
                    returnValue.Add(ele);
                }
            }
            if (!String.IsNullOrEmpty(unitTestData?.FlowAsDataSourceId))
            {
                var ele = orm.Fetch(unitTestData.FlowAsDataSourceId);
                if (ele != null)
                {
                    returnValue.Add(ele);
                }
            }

            return returnValue.ToArray();
        }

        public object Clone()
        {
            return this.CloneUnitTest();
        }

        // With newOwner, the owner id and folder come from it, and the test data is cloned for the
        // new owner's id; without it, both values are copied from this test. ExtensionData ends up
        // null unless it is an AbstractUnitTestData.
        public UnitTest CloneUnitTest(ElementRegistration newOwner = null)
        {
            return new UnitTest()
            {
                Id = Guid.NewGuid().ToString(),
                DisplayName = this.DisplayName,
                EntityName = this.EntityName,
                EntityDescription = this.EntityDescription,
                ForElementRegistrationId = newOwner != null ? newOwner.ComponentRegistrationId : this.ForElementRegistrationId,
                EntityFolderID = newOwner != null ? UnitTestHelper.GetUnitTestFolderId(newOwner, true) : this.EntityFolderID,
                ExtensionData = (this.ExtensionData as AbstractUnitTestData)?.CloneUnitTestData(newOwner?.ComponentRegistrationId) as AbstractEntityExtensionData
            };
        }
        
        [DataMember]
        public UnitTestResult TestResult
        {
            // Fetched again on every read; the setter discards whatever it is given.
            get => unitTestResultORM.Fetch(Id);
            set { }
        }
    }
}
