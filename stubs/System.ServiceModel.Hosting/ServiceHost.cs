// Stand-in for the .NET Framework's WCF service hosting (System.ServiceModel.ServiceHost; not served for .NET):
// listens on the HTTP address of each endpoint added, reads SOAP requests with the endpoint binding's message
// encoder, calls the contract operation whose action the request carries on the service instance (the
// singleton, or a new instance per call) with its parameters read by DataContractSerializer, and answers with
// the operation's result, or a SOAP fault when the operation throws.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Xml;

namespace System.ServiceModel
{
	public class ServiceHost : IDisposable
	{
		private readonly Type serviceType;
		private readonly object singletonInstance;
		private readonly List<HostedEndpoint> endpoints = new List<HostedEndpoint>();
		private HttpListener listener;
		private readonly System.Threading.CancellationTokenSource closing = new System.Threading.CancellationTokenSource();

		public ServiceHost(Type serviceType, params Uri[] baseAddresses)
		{
			// The base addresses are ignored here, while the framework resolves relative endpoint
			// addresses against them; AddServiceEndpoint here needs an absolute address.
			if (serviceType == null)
				throw new ArgumentNullException("serviceType");
			this.serviceType = serviceType;
		}

		public ServiceHost(object singletonInstance, params Uri[] baseAddresses)
		{
			if (singletonInstance == null)
				throw new ArgumentNullException("singletonInstance");
			this.singletonInstance = singletonInstance;
			this.serviceType = singletonInstance.GetType();
		}

		public CommunicationState State { get; private set; } = CommunicationState.Created;

		public void AddServiceEndpoint(Type implementedContract, Binding binding, string address)
		{
			if (implementedContract == null)
				throw new ArgumentNullException("implementedContract");
			if (binding == null)
				throw new ArgumentNullException("binding");
			if (!implementedContract.IsAssignableFrom(serviceType))
				throw new InvalidOperationException(string.Format("The service type {0} does not implement the contract {1}.", serviceType.FullName, implementedContract.FullName));
			if (State != CommunicationState.Created)
				throw new InvalidOperationException("Endpoints can only be added before the host is opened.");

			Uri uri = new Uri(address);
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != "net.pipe")
				throw new NotSupportedException(string.Format("Only HTTP and net.pipe endpoints can be hosted; '{0}' is neither.", address));

			MessageEncodingBindingElement encoding = binding.CreateBindingElements().Find<MessageEncodingBindingElement>();
			if (encoding == null)
				throw new InvalidOperationException(string.Format("The binding {0} has no message encoding.", binding.Name));

			endpoints.Add(new HostedEndpoint(implementedContract, uri, encoding.CreateMessageEncoderFactory()));
		}

		public void Open()
		{
			if (State != CommunicationState.Created)
				throw new InvalidOperationException("The host has already been opened.");
			if (endpoints.Count == 0)
				throw new InvalidOperationException("The host has no endpoint.");

			State = CommunicationState.Opening;
			foreach (HostedEndpoint endpoint in endpoints.Where(e => e.Address.Scheme == "net.pipe"))
			{
				HostedEndpoint pipeEndpoint = endpoint;
				Task.Run(() => AcceptPipeConnections(pipeEndpoint));
			}
			if (!endpoints.Any(e => e.Address.Scheme != "net.pipe"))
			{
				State = CommunicationState.Opened;
				return;
			}
			listener = new HttpListener();
			foreach (HostedEndpoint endpoint in endpoints.Where(e => e.Address.Scheme != "net.pipe"))
			{
				// HttpListener listens on every host name of the port ("+"); the path tells endpoints apart.
				listener.Prefixes.Add(string.Format("{0}://+:{1}{2}/", endpoint.Address.Scheme, endpoint.Address.Port, endpoint.Address.AbsolutePath.TrimEnd('/')));
			}
			listener.Start();
			State = CommunicationState.Opened;
			Task.Run(AcceptRequests);
		}

		public void Close()
		{
			if (State == CommunicationState.Closed)
				return;
			State = CommunicationState.Closing;
			closing.Cancel();
			if (listener != null)
				listener.Close();
			State = CommunicationState.Closed;
		}

		public void Abort()
		{
			// Close here stops listening without waiting for calls already running; the
			// framework's Close lets them finish within CloseTimeout and Abort cuts them off, but
			// here both do the same.
			Close();
		}

		public void Dispose()
		{
			Close();
		}

		private async Task AcceptRequests()
		{
			while (State == CommunicationState.Opened)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync().ConfigureAwait(false);
				}
				catch (Exception) when (State != CommunicationState.Opened)
				{
					return;
				}
				catch (HttpListenerException)
				{
					continue;
				}
				_ = Task.Run(() => Process(context));
			}
		}

		/// <summary>
		/// Serves the named pipe of a net.pipe address: the pipe name is the address path with its
		/// slashes turned into dots (net.pipe://localhost/decisions/x -> "decisions.x"), as the
		/// net.pipe client finds it.
		/// </summary>
		private async Task AcceptPipeConnections(HostedEndpoint endpoint)
		{
			// The framework's own host does not take the pipe name from the path: it publishes a
			// generated name in shared memory for the address, so a framework net.pipe client does
			// not find this pipe.
			string pipeName = Uri.UnescapeDataString(endpoint.Address.AbsolutePath).Trim('/').Replace('/', '.');
			while (!closing.IsCancellationRequested)
			{
				System.IO.Pipes.NamedPipeServerStream pipe = new System.IO.Pipes.NamedPipeServerStream(pipeName, System.IO.Pipes.PipeDirection.InOut,
					System.IO.Pipes.NamedPipeServerStream.MaxAllowedServerInstances, System.IO.Pipes.PipeTransmissionMode.Byte, System.IO.Pipes.PipeOptions.Asynchronous);
				try
				{
					await pipe.WaitForConnectionAsync(closing.Token).ConfigureAwait(false);
				}
				catch (OperationCanceledException)
				{
					pipe.Dispose();
					return;
				}
				_ = Task.Run(() => ServePipeConnection(pipe, endpoint));
			}
		}

		/// <summary>
		/// One net.pipe session in the .NET Message Framing protocol: the client's preamble (version,
		/// mode, via, encoding, end) is acknowledged, then each sized envelope is a request in the
		/// binary session encoding, answered in the same framing unless its operation is one way,
		/// until the client ends the session.
		/// </summary>
		private void ServePipeConnection(System.IO.Pipes.NamedPipeServerStream pipe, HostedEndpoint endpoint)
		{
			using (pipe)
			{
				try
				{
					MessageEncoder encoder = endpoint.EncoderFactory.CreateSessionEncoder();
					BufferManager buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
					while (true)
					{
						int record = pipe.ReadByte();
						switch (record)
						{
							case 0x00: // version: major, minor
								ReadBytes(pipe, 2);
								break;
							case 0x01: // mode
							case 0x03: // known encoding
								ReadBytes(pipe, 1);
								break;
							case 0x02: // via
							case 0x04: // extensible encoding
								ReadBytes(pipe, ReadSize(pipe));
								break;
							case 0x0C: // preamble end: acknowledged
								pipe.WriteByte(0x0B);
								pipe.Flush();
								break;
							case 0x06: // sized envelope
								// The size is taken with no limit, where the framework rejects a
								// message over the binding's MaxReceivedMessageSize (65536 by
								// default).
								byte[] envelope = ReadBytes(pipe, ReadSize(pipe));
								Message request = encoder.ReadMessage(new ArraySegment<byte>(envelope), buffers, encoder.ContentType);
								Message reply = DispatchSafely(endpoint, request, request.Headers.Action);
								if (reply != null)
								{
									ArraySegment<byte> written = encoder.WriteMessage(reply, int.MaxValue, buffers, 0);
									pipe.WriteByte(0x06);
									WriteSize(pipe, written.Count);
									pipe.Write(written.Array, written.Offset, written.Count);
									pipe.Flush();
									buffers.ReturnBuffer(written.Array);
								}
								break;
							case 0x07: // end: answered with end
								pipe.WriteByte(0x07);
								pipe.Flush();
								return;
							// A NetNamedPipeBinding with its default Transport security asks for a
							// Windows stream upgrade with this record, so only a client with
							// security mode None gets past it.
							case 0x09: // upgrade request: no stream upgrade (security) is offered
								ReadBytes(pipe, ReadSize(pipe));
								WriteFault(pipe, "http://schemas.microsoft.com/ws/2006/05/framing/faults/UpgradeInvalid");
								return;
							default: // end of the pipe or an unknown record
								return;
						}
					}
				}
				catch (IOException)
				{
					// The client went away.
				}
			}
		}

		private Message DispatchSafely(HostedEndpoint endpoint, Message request, string action)
		{
			Message reply;
			try
			{
				// Without a singleton each call gets a new instance, also within one pipe session,
				// and a singleton takes calls on many threads at once; the framework defaults to
				// one instance per session and one call at a time.
				reply = endpoint.Dispatch(request, action, singletonInstance ?? Activator.CreateInstance(serviceType, true));
			}
			catch (Exception e)
			{
				// The message of every exception goes to the client, and an unknown action gives
				// this same receiver fault; the framework hides a non-FaultException's message
				// unless IncludeExceptionDetailInFaults is set.
				Exception error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				string faultAction = request.Version.Addressing == AddressingVersion.None ? null : "http://schemas.microsoft.com/net/2005/12/windowscommunicationfoundation/dispatcher/fault";
				reply = Message.CreateMessage(request.Version, faultAction, new FaultBodyWriter(error.Message, request.Version.Envelope));
			}
			if (reply != null && request.Version.Addressing != AddressingVersion.None && request.Headers.MessageId != null)
				reply.Headers.RelatesTo = request.Headers.MessageId;
			return reply;
		}

		private static int ReadSize(Stream stream)
		{
			int size = 0;
			for (int shift = 0; shift < 35; shift += 7)
			{
				int b = stream.ReadByte();
				if (b < 0)
					throw new IOException("The pipe ended inside a record.");
				size |= (b & 0x7F) << shift;
				if ((b & 0x80) == 0)
					return size;
			}
			throw new IOException("Invalid record size.");
		}

		private static void WriteSize(Stream stream, int size)
		{
			uint value = (uint)size;
			while (value >= 0x80)
			{
				stream.WriteByte((byte)(value | 0x80));
				value >>= 7;
			}
			stream.WriteByte((byte)value);
		}

		private static byte[] ReadBytes(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n <= 0)
					throw new IOException("The pipe ended inside a record.");
				read += n;
			}
			return buffer;
		}

		private static void WriteFault(Stream stream, string fault)
		{
			byte[] text = System.Text.Encoding.UTF8.GetBytes(fault);
			stream.WriteByte(0x08);
			WriteSize(stream, text.Length);
			stream.Write(text, 0, text.Length);
			stream.Flush();
		}

		private void Process(HttpListenerContext context)
		{
			try
			{
				string path = context.Request.Url.AbsolutePath.TrimEnd('/');
				HostedEndpoint endpoint = endpoints.FirstOrDefault(e => string.Equals(e.Address.AbsolutePath.TrimEnd('/'), path, StringComparison.OrdinalIgnoreCase));
				// A GET is answered with 405 here; the framework answers it with a service help
				// page by default.
				if (endpoint == null || context.Request.HttpMethod != "POST")
				{
					context.Response.StatusCode = endpoint == null ? 404 : 405;
					return;
				}

				Message request = endpoint.Encoder.ReadMessage(context.Request.InputStream, int.MaxValue, context.Request.ContentType);
				string action = request.Headers.Action ?? context.Request.Headers["SOAPAction"]?.Trim('"');
				Message reply;
				try
				{
					reply = endpoint.Dispatch(request, action, singletonInstance ?? Activator.CreateInstance(serviceType, true));
					context.Response.StatusCode = 200;
				}
				catch (Exception e)
				{
					Exception error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
					string faultAction = request.Version.Addressing == AddressingVersion.None ? null : "http://schemas.microsoft.com/net/2005/12/windowscommunicationfoundation/dispatcher/fault";
					reply = Message.CreateMessage(request.Version, faultAction, new FaultBodyWriter(error.Message, request.Version.Envelope));
					context.Response.StatusCode = 500;
				}

				if (reply == null)
				{
					// A one way operation is answered with no message.
					context.Response.StatusCode = 202;
					return;
				}
				context.Response.ContentType = endpoint.Encoder.ContentType;
				using (MemoryStream body = new MemoryStream())
				{
					endpoint.Encoder.WriteMessage(reply, body);
					body.Position = 0;
					body.CopyTo(context.Response.OutputStream);
				}
			}
			catch (Exception)
			{
				context.Response.StatusCode = 400;
			}
			finally
			{
				context.Response.Close();
			}
		}

		private sealed class HostedEndpoint
		{
			private readonly Dictionary<string, MethodInfo> operations = new Dictionary<string, MethodInfo>(StringComparer.Ordinal);
			private readonly string contractNamespace;

			public HostedEndpoint(Type contract, Uri address, MessageEncoderFactory encoderFactory)
			{
				Address = address;
				EncoderFactory = encoderFactory;
				Encoder = encoderFactory.Encoder;

				ServiceContractAttribute contractAttribute = contract.GetCustomAttribute<ServiceContractAttribute>();
				contractNamespace = contractAttribute?.Namespace ?? "http://tempuri.org/";
				string contractName = contractAttribute?.Name ?? contract.Name;
				string actionBase = contractNamespace.TrimEnd('/') + "/" + contractName + "/";

				foreach (Type type in new[] { contract }.Concat(contract.GetInterfaces()))
				{
					foreach (MethodInfo method in type.GetMethods())
					{
						OperationContractAttribute operation = method.GetCustomAttribute<OperationContractAttribute>();
						if (operation == null)
							continue;
						string action = operation.Action ?? actionBase + (operation.Name ?? method.Name);
						operations[action] = method;
					}
				}
			}

			public Uri Address { get; }

			public MessageEncoder Encoder { get; }

			public MessageEncoderFactory EncoderFactory { get; }

			/// <summary>
			/// Reads the parameters from the request's operation element, calls the operation and
			/// writes its result (and out or ref parameters) into the response element.
			/// </summary>
			public Message Dispatch(Message request, string action, object instance)
			{
				MethodInfo method;
				if (action == null || !operations.TryGetValue(action, out method))
					throw new ActionNotSupportedException(string.Format("The service has no operation for the action '{0}'.", action));

				OperationContractAttribute operation = method.GetCustomAttribute<OperationContractAttribute>();
				string operationName = operation.Name ?? method.Name;
				ParameterInfo[] parameters = method.GetParameters();
				object[] arguments = new object[parameters.Length];

				using (XmlDictionaryReader reader = request.GetReaderAtBodyContents())
				{
					reader.ReadStartElement(operationName, contractNamespace);
					reader.MoveToContent();
					while (reader.NodeType == XmlNodeType.Element)
					{
						// Parameters are matched by their CLR names; the framework uses a name
						// given by MessageParameterAttribute instead.
						int index = Array.FindIndex(parameters, p => p.Name == reader.LocalName && !p.IsOut);
						if (index < 0)
						{
							reader.Skip();
						}
						else
						{
							Type parameterType = parameters[index].ParameterType.IsByRef ? parameters[index].ParameterType.GetElementType() : parameters[index].ParameterType;
							// The DataContractSerializer is used for every contract, also one
							// marked XmlSerializerFormat, which the framework reads with the
							// XmlSerializer.
							arguments[index] = new DataContractSerializer(parameterType, parameters[index].Name, contractNamespace).ReadObject(reader, false);
						}
						reader.MoveToContent();
					}
				}

				object result = method.Invoke(instance, arguments);
				if (operation.IsOneWay)
					return null;
				// Without WS-Addressing (BasicHttpBinding) the reply carries no action header.
				string replyAction = request.Version.Addressing == AddressingVersion.None ? null : operation.ReplyAction ?? action + "Response";
				return Message.CreateMessage(request.Version, replyAction, new ResponseBodyWriter(operationName, contractNamespace, method, result, arguments));
			}
		}

		/// <summary>
		/// A receiver (server) fault with the error's message, in the SOAP version of the request.
		/// </summary>
		private sealed class FaultBodyWriter : BodyWriter
		{
			private readonly string reason;
			private readonly EnvelopeVersion envelope;

			public FaultBodyWriter(string reason, EnvelopeVersion envelope)
				: base(true)
			{
				this.reason = reason;
				this.envelope = envelope;
			}

			protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
			{
				// Only a code and a reason are written; the framework's FaultException carries its
				// own fault code, and FaultException<T> its typed detail, which this writer drops.
				if (envelope == EnvelopeVersion.Soap11)
				{
					const string soap11 = "http://schemas.xmlsoap.org/soap/envelope/";
					writer.WriteStartElement("s", "Fault", soap11);
					writer.WriteStartElement("faultcode", "");
					writer.WriteQualifiedName("Server", soap11);
					writer.WriteEndElement();
					writer.WriteStartElement("faultstring", "");
					writer.WriteAttributeString("xml", "lang", null, "en-US");
					writer.WriteString(reason ?? string.Empty);
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
				else
				{
					const string soap12 = "http://www.w3.org/2003/05/soap-envelope";
					writer.WriteStartElement("s", "Fault", soap12);
					writer.WriteStartElement("Code", soap12);
					writer.WriteStartElement("Value", soap12);
					writer.WriteQualifiedName("Receiver", soap12);
					writer.WriteEndElement();
					writer.WriteEndElement();
					writer.WriteStartElement("Reason", soap12);
					writer.WriteStartElement("Text", soap12);
					writer.WriteAttributeString("xml", "lang", null, "en-US");
					writer.WriteString(reason ?? string.Empty);
					writer.WriteEndElement();
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
			}
		}

		private sealed class ResponseBodyWriter : BodyWriter
		{
			private readonly string operationName;
			private readonly string contractNamespace;
			private readonly MethodInfo method;
			private readonly object result;
			private readonly object[] arguments;

			public ResponseBodyWriter(string operationName, string contractNamespace, MethodInfo method, object result, object[] arguments)
				: base(true)
			{
				this.operationName = operationName;
				this.contractNamespace = contractNamespace;
				this.method = method;
				this.result = result;
				this.arguments = arguments;
			}

			protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
			{
				writer.WriteStartElement(operationName + "Response", contractNamespace);
				if (method.ReturnType != typeof(void))
					new DataContractSerializer(method.ReturnType, operationName + "Result", contractNamespace).WriteObject(writer, result);

				ParameterInfo[] parameters = method.GetParameters();
				for (int i = 0; i < parameters.Length; i++)
				{
					if (!parameters[i].ParameterType.IsByRef)
						continue;
					new DataContractSerializer(parameters[i].ParameterType.GetElementType(), parameters[i].Name, contractNamespace).WriteObject(writer, arguments[i]);
				}
				writer.WriteEndElement();
			}
		}
	}
}
