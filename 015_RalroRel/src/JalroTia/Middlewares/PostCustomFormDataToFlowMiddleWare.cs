/*
 * Completes a custom-form step of a running flow from an HTTP request and turns the flow's
 * returned instruction into an HTTP response. Invoke checks the three tracking values and collects
 * query fields, plus form fields for non-GET requests, into DataPairs. It passes them with the
 * current user context to CustomFormBaseService.CompleteStep and then branches on the runtime type
 * of the returned instruction. Custom-form, next-form and close instructions become redirects, an
 * end instruction becomes a self-posting HTML page, an exception instruction is thrown, and
 * anything else is written back as XML.
 */
using RalroRel;
using RalroRel.Helpers;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using static System.String;
using System.Linq;
using static RalroRel.Helpers.HttpContextExtension;

namespace JalroTia.Middlewares
{
    public class PostCustomFormDataToFlowMiddleware
    {
        private RequestDelegate _next;
        public PostCustomFormDataToFlowMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// ContextHolder and CustomFormBaseService are resolved per request, because ASP.NET Core
        /// injects extra Invoke parameters from dependency injection.
        /// </summary>
        public async Task Invoke(HttpContext context, ContextHolder contextHolder, CustomFormBaseService customFormBaseService)
        {
            string flowTrackingId = context.Request.GetValue("flowTrackingId");
            string stepTrackingId = context.Request.GetValue("stepTrackingId");
            string outcomePath = context.Request.GetValue("OutcomePath");

            // All three values must be present before any service call, and they are checked in
            // this order, so only the first missing one is reported in the BusinessRuleException.
            if (IsNullOrEmpty(flowTrackingId))
                throw new BusinessRuleException("The required parameter 'flowTrackingId' has not been specified. Please call this Url with the following parameters: flowTrackingId, stepTrackingId, & outcomePath");
            if (IsNullOrEmpty(stepTrackingId))
                throw new BusinessRuleException("The required parameter 'stepTrackingId' has not been specified. Please call this Url with the following parameters: flowTrackingId, stepTrackingId, & outcomePath");
            if (IsNullOrEmpty(outcomePath))
                throw new BusinessRuleException("The required parameter 'outcomePath' has not been specified. Please call this Url with the following parameters: flowTrackingId, stepTrackingId, & outcomePath");

            // Query fields are added before form fields and keys are not merged, so a key present
            // in both becomes two DataPairs. A key with several values becomes one comma-joined
            // string through StringValues.ToString.
            var parameters = new List<DataPair>();
            //parse QueryString
            foreach (var key in context.Request.Query.Keys)
                parameters.Add(new DataPair(key, context.Request.Query[key].ToString()));

            //if POST parse form data
            if (context.Request.Method != "GET")
            {
                // Request.Form is read for every method except GET, and ASP.NET Core throws when
                // such a request does not have a form content type.
                foreach (var key in context.Request.Form.Keys)
                    parameters.Add(new DataPair(key, context.Request.Form[key].ToString()));
            }

            FlowExecutionStateInstruction result = customFormBaseService.CompleteStep(contextHolder.GetCurrentUserContext(), flowTrackingId, stepTrackingId, outcomePath, parameters.ToArray());

            // The type checks run in order. A CloseFormSessionInstruction with an empty Url does
            // not redirect and falls through to the XML response, as does any type not listed. An
            // ExceptionResultInstruction is raised as an Exception whose message is its XML.
            if (result is CustomFormInstruction)
                HandleCustomFormInstruction(context, result as CustomFormInstruction);
            else if (result is NextFormInSessionInstruction)
                HandleNextFormInSessionInstruction(context, result as NextFormInSessionInstruction);
            else if (result is EndFormInstruction)
                await HandleEndFormInstructionAsync(context, result as EndFormInstruction);
            else if (result is CloseFormSessionInstruction && !IsNullOrEmpty(((CloseFormSessionInstruction)result).Url))
                HandleCloseFormInstruction(context, result as CloseFormSessionInstruction);
            else if (result is ExceptionResultInstruction)
                throw new Exception(InstructionAsXML(result));
            else
            {
                // Fallback branch: the instruction is serialized by its runtime type and written
                // as the body.
                context.Response.ContentType = "application/xml";
                await context.Response.WriteAsync(InstructionAsXML(result));
            }
        }

        public void HandleCustomFormInstruction(HttpContext context, CustomFormInstruction result)
        {
            context.Response.Redirect(result.HandlerUrl);
        }

        /// <summary>
        /// Redirects to the next form using the ids from the instruction, not from the request.
        /// Example: virtual path /app, instance Main and preferedmode M give
        /// /app/Main/M/?FlowTrackingId=F&amp;StepTrackingId=S; without preferedmode the result is
        /// /app/Main?FlowTrackingId=F&amp;StepTrackingId=S.
        /// </summary>
        public void HandleNextFormInSessionInstruction(HttpContext context, NextFormInSessionInstruction result)
        {
            var url = context.Request.GetVirtualPath();
            url = $"{url}/{Helpers.GetInstanceNameAsPrimary()}";
            if (!IsNullOrEmpty((string)context.Request.Query["preferedmode"]))
            {
                url += Format("/{0}/", (string)context.Request.Query["preferedmode"]);
            }

            var nextFormInSessionInstruction = result;
            string stepTrackingId = nextFormInSessionInstruction.StepTrackingId;
            string flowTrackingId = nextFormInSessionInstruction.FlowTrackingId;
            url = $"{url}?FlowTrackingId={flowTrackingId}&StepTrackingId={stepTrackingId}";
            context.Response.Redirect(url);
        }


        /// <summary>
        /// Serializes the end instruction to JSON with a DataContractJsonSerializer declared for
        /// the base FlowExecutionStateInstruction. It then returns an HTML page that posts this
        /// JSON as the field 'instruction' to {virtual
        /// path}/{instance}/H/Home/RunFlowWithInstruction, so the browser reaches the flow runner
        /// with a POST instead of a redirect.
        /// </summary>
        public async Task HandleEndFormInstructionAsync(HttpContext context, EndFormInstruction result)
        { 
            string instruction = string.Empty;
            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(FlowExecutionStateInstruction)).WriteObject(stream, result);
                // The stream is rewound after writing so the reader starts at the first byte;
                // without this, ReadToEnd would return an empty string.
                stream.Position = 0;
                instruction = new StreamReader(stream).ReadToEnd();
            }

            var url = context.Request.GetVirtualPath();
            url = url + "/" + Helpers.GetInstanceNameAsPrimary() + "/H/Home/RunFlowWithInstruction";
            context.Response.ContentType = "text/html";
            StringWriter stringWriter = GetStringWriter(url, instruction);
            await context.Response.WriteAsync(stringWriter.ToString());
        }

        public void HandleCloseFormInstruction(HttpContext context, CloseFormSessionInstruction result)
        {
            string instruction = result.Url;
            context.Response.Redirect(instruction);
        }

        /// <summary>
        /// Both values are HTML-encoded because they are placed inside single-quoted attributes. On
        /// load, the script clicks the hidden submit button, so the form posts with no user action.
        /// </summary>
        public StringWriter GetStringWriter(string urlToRedirect, string instruction)
        {
            StringWriter output = new StringWriter();

            output.WriteLine("<html>");
            output.WriteLine("<body>");
            output.WriteLine("<form method='post' action='{0}' id='myform'>", WebUtility.HtmlEncode(urlToRedirect));
            output.WriteLine("<input type='hidden' name='instruction' value='{0}'/>", WebUtility.HtmlEncode(instruction));
            output.WriteLine("<div style='display:none'><input type='submit' id='submit' name='submit' value='Redirecting ....'/></div>");
            output.WriteLine("</form>");
            output.WriteLine("<script>");
            output.Write("window.onload = function() { var myform = document.getElementById('submit'); myform.click(); }");
            output.WriteLine("</script>");
            output.WriteLine("</body>");
            output.WriteLine("</html>");

            return output;
        }

        /// <summary>
        /// The XmlSerializer is built for the runtime type rather than the base type, so properties
        /// of the derived instruction class are included. The text is taken from the StringWriter's
        /// underlying buffer.
        /// </summary>
        public static string InstructionAsXML(FlowExecutionStateInstruction instruction)
        {
            StringBuilder output = new StringBuilder();
            var xmlSerializer = new XmlSerializer(instruction.GetType());

            StringWriter stringWriter = new StringWriter();
            var tw = new System.CodeDom.Compiler.IndentedTextWriter(stringWriter);

            xmlSerializer.Serialize(tw, instruction);
            output.Append(stringWriter.GetStringBuilder().ToString());
            return output.ToString();
        }
    }
}
