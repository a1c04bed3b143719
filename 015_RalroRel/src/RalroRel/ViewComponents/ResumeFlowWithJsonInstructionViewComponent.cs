/*
 * Resumes a form from a flow instruction supplied as JSON text: the string is deserialized with
 * DataContractJsonSerializer into a FlowExecutionStateInstruction, turned into a form surface
 * model by the form controller's static helper and rendered with the form renderer view.
 */
using RalroRel.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor;
using TorveNor.Design.Flow.Service.Execution;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
    public class ResumeFlowWithJsonInstructionViewComponent : ViewComponent
    {
        public async Task<IViewComponentResult> InvokeAsync(String instruction, String instanceId)
        {
            // A null instruction is rejected with a plain Exception; an empty or malformed string
            // instead fails inside ReadObject.
            if (instruction == null) {
                throw new Exception("Instruction cannot be null");
            }

            var instructionJson = Encoding.UTF8.GetBytes(instruction);
            var serializer = new DataContractJsonSerializer(typeof(FlowExecutionStateInstruction));
            using (var ms= new MemoryStream(instructionJson))
            {
                FlowExecutionStateInstruction stateInstruction = (FlowExecutionStateInstruction)serializer.ReadObject(ms);
                FormSurfaceModel formSurfaceViewModel = FormController.GetFormSurfaceModel<FormSurfaceModel>(stateInstruction, instanceId);
                return View("~/Areas/HtmlPage/Views/Form/FormRenderer.cshtml", formSurfaceViewModel);
            }
        }
    }
}
