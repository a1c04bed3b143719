/*
 * Opens a stored flow for editing and uses the mapping data service to add a new flow input from
 * an editor on the start step. It then checks that the flow declares that input and that the step
 * maps to it. Both tests follow the same order: open an edit session, build a MappingContext with
 * that session's id, confirm the input is absent, get the step's edit context, call AddInput, and
 * re-read the data descriptions. The first test maps a whole step input. The second maps one
 * property of a step input and reads the result through the context provider.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

#pragma warning disable 618

namespace JaltaTec.UnitTests.Tests.Design
{
    public class MappingDataServiceTests : IUnitTest
    {
        private const string FLOW_ID = "c2c38d94-0624-11ea-b2bb-f8633fd1a537";
        
        public void ShouldAddInputForFlow()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            FlowEditSession flowEditSession = FlowEditService.Instance.OpenFlowForEditing(userContext, FLOW_ID);

            string stepToEditId = "80765851-975f-40fb-9cfd-247997b070ee"; // start node  
            string newInputName = "addedInput";

            // The same context object, holding this session id, is read before and after AddInput,
            // so both reads concern the one edit session.
            var mappingContext = new MappingContext
            {
                Type = MappingContextType.Flow,
                ElementId = FLOW_ID,
                StepId = stepToEditId,
                SessionId = flowEditSession.FlowSessionId
            };

            var dataDescriptionsBeforeAdd = mappingContext.GetDataDescriptions();
            
            // This precondition gives the later Any check its meaning: if the flow already
            // declared the input, that check would pass even if AddInput did nothing.
            FrameworkUnitTestAssertion.Assert(
                dataDescriptionsBeforeAdd.All(item => item.Name != newInputName),
                "Start step should not have '" + newInputName + "' input");

            
            // The step's edit context string becomes AddInput's EditingContext. In the second test
            // it is also the source of the snapshot that reads back the display text.
            string stepEditingContext = FlowEditService.Instance.GetEditContextForStep(
                userContext, 
                flowEditSession.FlowSessionId,
                stepToEditId, 
                true);

            IMappingDataService mappingDataService = MappingDataService.Instance;
            // Here the second segment of EditorPath and StepInputName both name the step input
            // "input", and the new flow input is named "addedInput".
            mappingDataService.AddInput(userContext, new AddInputParams
            {
                EditorPath = new[] { "Inputs", "input", "input__path" },
                NewInputName = "addedInput",
                StepInputName = "input",
                EditingContext = stepEditingContext,
                MappingContext = mappingContext
            });

            var dataDescriptionsAfterAdd = mappingContext.GetDataDescriptions();
            
            FrameworkUnitTestAssertion.Assert(
                dataDescriptionsAfterAdd.Any(item => item.Name == newInputName),
                "Start step should have '" + newInputName + "' input");

            var inlineMapping = mappingContext.GetInputInlineMapping("input");
            // The expected inline mapping is the new input's name in square brackets, which here
            // is "[addedInput]".
            FrameworkUnitTestAssertion.AssertEqual(inlineMapping.MappingText, "[" + newInputName + "]");
        }
        
        
        public void ShouldAddInputForFlow_ForPropertyWhenBuildDataMapping()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            FlowEditSession flowEditSession = FlowEditService.Instance.OpenFlowForEditing(userContext, FLOW_ID);

            string stepToEditId = "80765851-975f-40fb-9cfd-247997b070ee"; // start node  
            string newInputName = "addedInput";

            var mappingContext = new MappingContext
            {
                Type = MappingContextType.Flow,
                ElementId = FLOW_ID,
                StepId = stepToEditId,
                SessionId = flowEditSession.FlowSessionId
            };

            var dataDescriptionsBeforeAdd = mappingContext.GetDataDescriptions();
            
            FrameworkUnitTestAssertion.Assert(
                dataDescriptionsBeforeAdd.All(item => item.Name != newInputName),
                "Start step should not have '" + newInputName + "' input");

            
            string stepEditingContext = FlowEditService.Instance.GetEditContextForStep(
                userContext, 
                flowEditSession.FlowSessionId,
                stepToEditId, 
                true);

            // This path goes one level deeper, to the "First Name" property of the "account"
            // input, so the mapping is made on that property instead of on the whole input.
            var editorPath = new[] { "Inputs", "account", "First Name", "First Name__path" }; // start step input property
            MappingDataService.Instance.AddInput(userContext, new AddInputParams
            {
                EditorPath = editorPath,
                NewInputName = "addedInput",
                StepInputName = "account",
                EditingContext = stepEditingContext,
                MappingContext = mappingContext
            });

            var dataDescriptionsAfterAdd = mappingContext.GetDataDescriptions();
            
            FrameworkUnitTestAssertion.Assert(
                dataDescriptionsAfterAdd.Any(item => item.Name == newInputName),
                "Start step should have '" + newInputName + "' input");

            var inlineMapping = mappingContext.GetInputInlineMapping("account");

            // The result is read from a partial snapshot of the editing context at the same editor
            // path, where the property editor's DisplayText must equal "[addedInput]".
            var contextProvider = ContextProviderService.Instance.GetPartialSnapshot(userContext, stepEditingContext, editorPath);
            string displayText = DataPair.GetValue<string>(contextProvider.EditorConfigurationValues, "DisplayText");
            FrameworkUnitTestAssertion.AssertEqual(displayText, "[" + newInputName + "]");
        }
    }
}
