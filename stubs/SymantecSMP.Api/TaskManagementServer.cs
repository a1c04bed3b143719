// Stand-in for the Symantec Management Platform's task service (/altiris/asdk.task/TaskManagementService.asmx):
// runs the tasks it holds on the resources and with the input parameters that an ExecuteTask2 SOAP call
// names, keeping each run as a task instance; an unknown task or malformed parameters answer with a SOAP fault.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace SymantecSMP.Api
{
	public class TaskManagementServer : IDisposable
	{
		public const string PATH = "/altiris/asdk.task/TaskManagementService.asmx";
		private static readonly XNamespace SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
		private static readonly XNamespace TASK = "http://Altiris.ASDK.Task.com";

		private readonly HttpListener listener = new HttpListener();
		private readonly ConcurrentDictionary<Guid, string> tasks = new ConcurrentDictionary<Guid, string>();

		/// <summary>
		/// The runs so far, by task instance id.
		/// </summary>
		public ConcurrentDictionary<Guid, TaskInstance> Instances { get; } = new ConcurrentDictionary<Guid, TaskInstance>();

		/// <summary>
		/// Serves on prefix (e.g. http://localhost:5091/).
		/// </summary>
		public TaskManagementServer(string prefix)
		{
			listener.Prefixes.Add(prefix.TrimEnd('/') + PATH + "/");
			listener.Start();
			Task.Run(Serve);
		}

		/// <summary>
		/// Adds a task that callers may run.
		/// </summary>
		public Guid AddTask(string name)
		{
			Guid id = Guid.NewGuid();
			tasks[id] = name;
			return id;
		}

		private async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				XElement answer;
				try
				{
					string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
					XElement call = XDocument.Load(context.Request.InputStream).Root.Element(SOAP + "Body").Elements().First();
					if (action != TASK.NamespaceName + "/ExecuteTask2" || call.Name != TASK + "ExecuteTask2")
						throw new InvalidOperationException("Unknown operation " + action);
					Guid instance = Execute(Guid.Parse((string)call.Element(TASK + "taskGuid")), (string)call.Element(TASK + "executionName"), (string)call.Element(TASK + "inputParameters"));
					answer = new XElement(TASK + "ExecuteTask2Response", new XElement(TASK + "ExecuteTask2Result", instance));
					context.Response.StatusCode = 200;
				}
				catch (Exception e)
				{
					answer = new XElement(SOAP + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
					context.Response.StatusCode = 500;
				}
				byte[] body = Encoding.UTF8.GetBytes(new XDocument(new XElement(SOAP + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SOAP), new XElement(SOAP + "Body", answer))).ToString());
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		/// <summary>
		/// Runs the task: "@AssignedResources" names the resources (comma separated ids), the other
		/// parameters are the task's inputs.
		/// </summary>
		private Guid Execute(Guid taskGuid, string executionName, string inputParameters)
		{
			if (!tasks.TryGetValue(taskGuid, out string taskName))
				throw new ArgumentException("Task " + taskGuid + " does not exist");
			Dictionary<string, string> inputs = XElement.Parse(inputParameters ?? "<inputParameters/>").Elements("parameter")
				.ToDictionary(p => (string)p.Element("name"), p => (string)p.Element("value"));
			Guid[] resources = inputs.TryGetValue("@AssignedResources", out string assigned)
				? assigned.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(Guid.Parse).ToArray() : new Guid[0];
			inputs.Remove("@AssignedResources");
			Guid instance = Guid.NewGuid();
			Instances[instance] = new TaskInstance(taskName, string.IsNullOrEmpty(executionName) ? taskName : executionName, resources, inputs);
			return instance;
		}

		public void Dispose()
		{
			listener.Close();
		}
	}

	/// <summary>
	/// One run of a task: its name, the resources it ran on and its input parameters.
	/// </summary>
	public record TaskInstance(string TaskName, string ExecutionName, Guid[] Resources, Dictionary<string, string> Inputs);
}
