/*
 * Checks the report export setup in three ways. It confirms the built-in Excel output template
 * exists in its system folder. It checks that a new runtime print context defaults to PDF output,
 * with that template as both the first and the selected processor. It also checks that exporting a
 * context whose registration id names no page or report yields null. Both print context tests
 * register a context provider and unregister it by id at the end, so no context stays registered
 * after the test.
 */
using System;
using System.Linq;
using System.Net.Http;
using TorveNor;
using TorveNor.Design.Report;
using TorveNor.Design.Report.OutputTemplate;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Page;
using TorveNor.Design.Properties;
using TorveNor.Data.DataTypes;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{
    public class ReportOutputTests : AbstractReportTest
    {
        private const String REPORT_NAME = "Movie Report for Export";
        private const String REPORT_ID = "a0aa7285-dfe0-4d17-9011-4da75f77357d";

        private const String REPORT_WITHOUT_DATA = "Blank Report";
        private const String REPORT_WITHOUT_DATA_ID = "6e1b4732-7846-4ee2-b6f7-a94af78a8791";

        private const String DEFAULT_TEMPLATE_NAME = "Default Excel Template";
        private const String DEFAULT_TEMPLATE_ID = "df0cc03c-a561-11e4-8abf-9cb70d55118e";

        public void DefaultTemplate()
        {
            // Looks up the system folder holding report output templates, then finds the template
            // whose TemplateID equals DEFAULT_TEMPLATE_ID among its ExcelOutputTemplate entities.
            Folder builtInTemplatesFolder = FolderService.Instance.GetByID(userContext, "SYSTEM/DESIGNERS/REPORT_OUTPUT_TEMPLATE");
            FrameworkUnitTestAssertion.AssertNotNull(builtInTemplatesFolder, "Folder for export templates is missing");
            ExcelOutputTemplate[] availableTempletas = builtInTemplatesFolder.GetEntitiesOfType<ExcelOutputTemplate>();
            FrameworkUnitTestAssertion.AssertNotEmpty(availableTempletas, "There are no templates available");
            ExcelOutputTemplate defaultTemplate = availableTempletas.FirstOrDefault(item => item.TemplateID == DEFAULT_TEMPLATE_ID);
            FrameworkUnitTestAssertion.AssertNotNull(defaultTemplate, "Build in template is missing");
        }

        public void TestTemplateProperties()
        {
        }

        public void PrintContextTests()
        {
            PrintContextEx printContext = new PrintContextEx();
            PrintExportService printingExportService = new PrintExportService();
            // The assertions below read printContext after this call, and the returned id is used
            // to unregister the context at the end of the test.
            string contextId = printingExportService.BuildRuntimePrintContext(userContext, printContext);

            FrameworkUnitTestAssertion.Assert(printContext.OutputType == ProcessOutputType.Pdf, "PrintContextTest: Default output type expected is {0}. Actual {1}", ProcessOutputType.Pdf, printContext.OutputType);
            FrameworkUnitTestAssertion.AssertNotNull(printContext.AvailableProcessors, "PrintContextTest: Expected AvailbaleProcessors but got null");
            FrameworkUnitTestAssertion.Assert(printContext.AvailableProcessors.Length != 0, "PrintContextTest: Expected AvailbaleProcessors didn't get any.");

            // The first available processor is taken as the default; it must be the built-in Excel
            // template, matched by both name and id.
            ProcessOutputInfo defaultProcessOutput = printContext.AvailableProcessors[0];

            FrameworkUnitTestAssertion.Assert(defaultProcessOutput.IsTemplate, "PrintContextTest: Default output should be a template.");
            FrameworkUnitTestAssertion.Assert(defaultProcessOutput.Name == DEFAULT_TEMPLATE_NAME, "PrintContextTest: Default output should be {0}. Got {1}", DEFAULT_TEMPLATE_NAME, defaultProcessOutput.Name);
            FrameworkUnitTestAssertion.Assert(defaultProcessOutput.TemplateOrHandlerId == DEFAULT_TEMPLATE_ID, "PrintContextTest: Default output id should be {0}. Got {1}", DEFAULT_TEMPLATE_ID, defaultProcessOutput.TemplateOrHandlerId);


            FrameworkUnitTestAssertion.Assert(printContext.SelectedProcessOutputName == DEFAULT_TEMPLATE_NAME, "PrintContextTest: Default template should be {0}. Got {1}", DEFAULT_TEMPLATE_NAME, printContext.SelectedProcessOutputName);

            ContextProviderRegistration.UnregisterProvider(contextId);
        }

        public void MissingPageAndReportExportTest()
        {
            // RegistrationId names nothing stored, which is the case under test.
            PrintContextEx printContext = new PrintContextEx()
            {
                RegistrationId = "Missing",
                TemplateId = "DEFAULT_TEMPLATE_ID",
            };
            ReflectionContextProvider context = new ReflectionContextProvider(printContext);
            // The id from registration is written back into the print context, so the context and
            // its provider carry the same id.
            printContext.ContextId = ContextProviderRegistration.RegisterContext(context);
            // The export is requested through the registered context id and is expected to return
            // null for the missing registration.
            FileInfoData fileInfoData = PrintExportService.GenericExportEx(userContext, context.ContextID, null);
            FrameworkUnitTestAssertion.AssertIsNull(fileInfoData, "Export for a misssing page should produce a null output");
            ContextProviderRegistration.UnregisterProvider(context.ContextID);
        }
    }
}
