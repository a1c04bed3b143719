/*
 * Holds the WCF binding and base URL that clients use to reach services, both learned from a
 * service fetcher endpoint. In Net mode one process-wide factory is kept. In any other mode,
 * factories are kept per key, built from the instance name and scheme stored in the current
 * application context. Setup contacts the fetcher with a binding picked from the enum, asks it for
 * a binding definition, turns that into a configured Binding, and derives the base URL by cutting
 * the fetcher name off the URL. BaseUrl and Binding throw until Setup has succeeded for the
 * current factory, and Reset discards it so Setup must run again.
 */
using System;
using System.Web;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.Utilities.Data;

namespace TorveNor
{
	public class ServiceClientFactory
	{
		public const string HTTP_CONTEXT_ITEM_NAME = "ServiceClientFactory";
		/// <summary>
		/// Instance name used when the context has none, giving the default key Primary_http.
		/// </summary>
		public const string CONTROL_INSTANCE_NAME = "Primary";
        private readonly string SERVICE_FETCHER_CONTRACT_FULL_NAME = typeof(IServiceFetcher).FullName;

		/// <summary>
		/// Per-factory lock for the double-checked test of setupDone in Setup.
		/// </summary>
		private object setupLock = new object();
		private BindingType servicesBindingType;
		private Binding binding;
		private string baseUrl;
		/// <summary>
		/// Used only in Net mode; created on first lookup and cleared by Reset.
		/// </summary>
		private static ServiceClientFactory instance;     // or null if not setup
		/// <summary>
		/// Read without the lock by the fast path in Setup and by the properties; set only inside
		/// Setup, after binding and baseUrl.
		/// </summary>
		private bool setupDone;

		/// <summary>
		/// Factories for non-Net modes, keyed by CurrentRequestKey; an entry is added only after
		/// Setup succeeds for that key.
		/// </summary>
		private static SyncDictionary<string, ServiceClientFactory> aspNetInstances = new SyncDictionary<string, ServiceClientFactory>();
		private static object instanceLock = new object();

		/// <summary>
		/// Private, so factories only come from GetCurrentServiceClientFactory.
		/// </summary>
		private ServiceClientFactory()
		{
		}

		/// <summary>
		/// Picks the store used by GetCurrentServiceClientFactory and Reset: Net uses the single
		/// field, and every other value uses the keyed dictionary.
		/// </summary>
		public static FactoryMode Mode { get; set; }

		/// <summary>
		/// Read and written through the Items of the current application context, under the
		/// CurrentInstanceName key.
		/// </summary>
		public static string InstanceName
		{
			get { return TorveNor.ServiceLayer.Utilities.DecisionsApplicationContext.Current.Items["CurrentInstanceName"] as string; }
			set { TorveNor.ServiceLayer.Utilities.DecisionsApplicationContext.Current.Items["CurrentInstanceName"] = value; }
		}

		public static string Scheme
		{
			get { return TorveNor.ServiceLayer.Utilities.DecisionsApplicationContext.Current.Items["CurrentScheme"] as string; }
			set { TorveNor.ServiceLayer.Utilities.DecisionsApplicationContext.Current.Items["CurrentScheme"] = value; }
		}		

		static Log log = new Log("ServiceClientFactory");

		/// <summary>
		/// In keyed mode a missing entry yields a new, unsaved factory, so until Setup stores one,
		/// every call returns a different instance that reports setupDone false.
		/// </summary>
		private static ServiceClientFactory GetCurrentServiceClientFactory()
		{
			if (Mode == FactoryMode.Net)
			{
				lock (instanceLock)
				{
					if (instance == null)
						instance = new ServiceClientFactory();
				}

				return instance;
			}
			else
			{
                // Defaults are written back into the context, not just used locally, so later
                // reads of InstanceName and Scheme see them.
                if (InstanceName == null)
                    InstanceName = CONTROL_INSTANCE_NAME;

                if (Scheme == null)
                    Scheme = Uri.UriSchemeHttp;

                ServiceClientFactory factory = null;
				aspNetInstances.TryGetValue(CurrentRequestKey, out factory);

				if (factory == null)
				{
					log.LogDebug(null, "Creating new Service Client Factory for {0}", CurrentRequestKey);
					return new ServiceClientFactory();
				}

				return factory;
			}
		}

		/// <summary>
		/// Required once in the application for initialization
		/// </summary>
		/// <param name="serviceFetcherUrl">URL to the Service Fetcher</param>
		/// <param name="bindingType">Binding type to use when connecting to the endpoints</param>
		public static void Setup(string serviceFetcherUrl, BindingType bindingType)
		{
			if (string.IsNullOrEmpty(serviceFetcherUrl))
				throw new ArgumentException("serviceFetcherUrl cannot be null nor empty", "serviceFetcherUrl");

			ServiceClientFactory instance = GetCurrentServiceClientFactory();

			// Fast path outside the lock; the second check inside covers a thread that completed
			// Setup while this one waited.
			if (instance.setupDone)
				return;

			lock (instance.setupLock)
			{
				if (instance.setupDone)
					return;

				Binding binding;

				#region Choosing binding

				// This binding is used only for the first call to the fetcher; the factory keeps
				// the binding built from the fetcher's own definition.
				switch (bindingType)
				{
					case BindingType.BasicHTTP:
						binding = new BasicHttpBinding();
						break;
					case BindingType.BasicHTTPS:
						binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
						break;
					case BindingType.NetNamedPipe:
						binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
						break;
					case BindingType.NetTCP:
						binding = new NetTcpBinding(SecurityMode.None);
						break;
					case BindingType.WSHTTP:
						binding = new WSHttpBinding(SecurityMode.None);
						break;
					case BindingType.WSHTTPS:
						binding = new WSHttpBinding(SecurityMode.Transport);
						break;
					default:
						throw new NotSupportedException("binding type " + bindingType.ToString() + " is not supported");
				}

				#endregion

				ServiceFetcherWCFClient client = new ServiceFetcherWCFClient(binding, new EndpointAddress(serviceFetcherUrl));
				// A remote call; if it throws, the exception leaves Setup with setupDone still
				// false.
				BindingDefinition sfBindingDefinition = client.GetBindingDefinition(bindingType);
				
				if (sfBindingDefinition == null)
					throw new Exception("GetBindingDefinition returned null for bindingType = " + bindingType.ToString());

				int serviceFetcherLength = "ServiceFetcher".Length;

				instance.binding = ServiceClientFactory.ParseBindingDefinition(sfBindingDefinition);
				// Strips the last 14 characters, the length of ServiceFetcher, without checking
				// what they are: a URL ending in /svc/ServiceFetcher becomes one ending in /svc/.
				// A URL shorter than 14 characters makes Remove throw.
				instance.baseUrl = serviceFetcherUrl.Remove(serviceFetcherUrl.Length - serviceFetcherLength, serviceFetcherLength);
				instance.setupDone = true;
				instance.servicesBindingType = bindingType;

				if (Mode == FactoryMode.AspNet)
				{
					// Stored under the key computed now, so the context's instance name and scheme
					// at Setup time decide which requests find it.
					aspNetInstances[CurrentRequestKey] = instance;
				}
			}
		}

		public static string CurrentRequestKey
		{
			get
			{
                // For instance Primary and scheme http this gives Primary_http; null values format
                // as empty text.
                return string.Format("{0}_{1}", InstanceName, Scheme);
            }
		}

		/// <summary>
		/// Generates a new IServiceFetcher connection using the binding type and URL setup during Setup() call
		/// </summary>
		/// <returns>Returns a contract object directly connectable to the Service Fetcher service</returns>
		public IServiceFetcher GetServiceFetcherClient()
		{
			// Uses the state of this factory object, so it needs the instance from GetInstance
			// after Setup; a new client is built on every call.
			if (!setupDone)
				throw new Exception("ServiceFetcherClient is not setup yet");

            // Resolving the relative name against baseUrl appends it when baseUrl ends with a
            // slash, as it does after Setup cut ServiceFetcher off, so /svc/ yields
            // /svc/ServiceFetcher.
            string baseUri = new Uri(new Uri(baseUrl), "ServiceFetcher").AbsoluteUri;
			EndpointAddress destination = new EndpointAddress(baseUri);
			
            ServiceFetcherWCFClient endpoint = new ServiceFetcherWCFClient(binding, destination);
			return endpoint;
		}

		public static string BaseUrl
		{
			get
			{
				ServiceClientFactory instance = GetCurrentServiceClientFactory();
				
				// The message names the instance only in keyed mode, where the current key decides
				// which factory was checked.
				if (!instance.setupDone)
				{
					if (Mode == FactoryMode.AspNet)
						throw new Exception(string.Format("ServiceClientFactory for instance {0} has not been setup", InstanceName));
					else
						throw new Exception("ServiceClientFactory has not been setup");
				}

				return instance.baseUrl;
			}
		}

		/// <summary>
		/// In keyed mode this can be a fresh, unsaved factory if Setup has not run for the current
		/// key.
		/// </summary>
		public static ServiceClientFactory GetInstance()
		{
			return ServiceClientFactory.GetCurrentServiceClientFactory();
		}

		public static Binding Binding
		{
			get
			{
				ServiceClientFactory instance = GetCurrentServiceClientFactory();

				if (!instance.setupDone)
				{					
					if (Mode == FactoryMode.AspNet)
						throw new Exception(string.Format("ServiceClientFactory for instance {0} has not been setup", InstanceName));
					else						
						throw new Exception("ServiceClientFactory has not been setup");
				}

				return instance.binding;
			}
		}

		public static bool Initialized
		{
			get
			{
				// True only when the factory for the current mode and key has finished Setup.
				ServiceClientFactory instance = GetCurrentServiceClientFactory();
				return instance.setupDone;
			}
		}

        /// <summary>
        /// Resets the instance
        /// Mainly used for unit tests to test multiple binding types
        /// </summary>
        public static void Reset()
        {
			// Net mode clears the single factory so the next lookup creates a new one; keyed mode
			// first writes the same defaults as the lookup, then removes only the entry for the
			// current key.
			if (Mode == FactoryMode.Net)
			{
				lock (instanceLock)
				{
					instance = null;
				}
			}
			else
			{
                if (InstanceName == null)
                    InstanceName = CONTROL_INSTANCE_NAME;

                if (Scheme == null)
                    Scheme = Uri.UriSchemeHttp;

                if (aspNetInstances.ContainsKey(CurrentRequestKey))
				{
					aspNetInstances.Remove(CurrentRequestKey);
				}
			}
		}

        public static void Shutdown()
		{
        }

        /// <summary>
        /// Helper method for parsing any BindingDefinition returning the Binding required to make generic calls to WCF.
        /// </summary>
        private static Binding ParseBindingDefinition(BindingDefinition bindingDefinition)
		{
			// Checks the definition's subclass, copies its message size, array length, string
			// length and timeouts onto the matching WCF binding, and maps its security setting one
			// to one. An unhandled security value throws, and an unknown subclass throws
			// NotImplementedException.
			if (bindingDefinition is BasicHttpBindingDefinition)
			{
				BasicHttpBinding binding = new BasicHttpBinding();
				binding.MaxReceivedMessageSize = bindingDefinition.MaxReceivedMessageSize;
				binding.ReaderQuotas.MaxArrayLength = bindingDefinition.MaxArrayLength;
				binding.ReceiveTimeout = bindingDefinition.ReceiveTimeout;
				binding.SendTimeout = bindingDefinition.SendTimeout;
				binding.ReaderQuotas.MaxStringContentLength = bindingDefinition.MaxStringContentLength;

				// Each enum value maps to the WCF mode of the same name.
				switch ((bindingDefinition as BasicHttpBindingDefinition).SecurityMode)
				{
					case BasicHttpSecurityType.None:
						binding.Security.Mode = BasicHttpSecurityMode.None;
						break;
					case BasicHttpSecurityType.Transport:
						binding.Security.Mode = BasicHttpSecurityMode.Transport;
						break;
					case BasicHttpSecurityType.Message:
						binding.Security.Mode = BasicHttpSecurityMode.Message;
						break;
					case BasicHttpSecurityType.TransportCredentialOnly:
						binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
						break;
					case BasicHttpSecurityType.TransportWithMessageCredential:
						binding.Security.Mode = BasicHttpSecurityMode.TransportWithMessageCredential;
						break;
					default:
						throw new Exception("security mode not handled");
				}

				return binding;
			}
			else if (bindingDefinition is WSHttpBindingDefinition)
			{
				WSHttpBinding binding = new WSHttpBinding();
				binding.MaxReceivedMessageSize = bindingDefinition.MaxReceivedMessageSize;
				binding.ReaderQuotas.MaxArrayLength = bindingDefinition.MaxArrayLength;
				binding.ReceiveTimeout = bindingDefinition.ReceiveTimeout;
				binding.SendTimeout = bindingDefinition.SendTimeout;
				binding.ReaderQuotas.MaxStringContentLength = bindingDefinition.MaxStringContentLength;

				switch ((bindingDefinition as WSHttpBindingDefinition).SecurityMode)
				{
					case SecurityType.None:
						binding.Security.Mode = SecurityMode.None;
						break;
					case SecurityType.Transport:
						binding.Security.Mode = SecurityMode.Transport;
						break;
					case SecurityType.Message:
						binding.Security.Mode = SecurityMode.Message;
						break;
					case SecurityType.TransportWithMessageCredential:
						binding.Security.Mode = SecurityMode.TransportWithMessageCredential;
						break;
					default:
						throw new Exception("security mode not handled");
				}

				return binding;
			}
			else if (bindingDefinition is NetTcpBindingDefinition)
			{
				NetTcpBinding binding = new NetTcpBinding();
				binding.MaxReceivedMessageSize = bindingDefinition.MaxReceivedMessageSize;
				binding.ReaderQuotas.MaxArrayLength = bindingDefinition.MaxArrayLength;
				binding.ReceiveTimeout = bindingDefinition.ReceiveTimeout;
				binding.SendTimeout = bindingDefinition.SendTimeout;
				binding.ReaderQuotas.MaxStringContentLength = bindingDefinition.MaxStringContentLength;

				switch ((bindingDefinition as NetTcpBindingDefinition).SecurityMode)
				{
					case SecurityType.None:
						binding.Security.Mode = SecurityMode.None;
						break;
					case SecurityType.Transport:
						binding.Security.Mode = SecurityMode.Transport;
						break;
					case SecurityType.Message:
						binding.Security.Mode = SecurityMode.Message;
						break;
					case SecurityType.TransportWithMessageCredential:
						binding.Security.Mode = SecurityMode.TransportWithMessageCredential;
						break;
					default:
						throw new Exception("security mode not handled");
				}

				return binding;
			}
			else if (bindingDefinition is NetNamedBindingDefinition)
			{
				NetNamedPipeBinding binding = new NetNamedPipeBinding();
				binding.MaxReceivedMessageSize = bindingDefinition.MaxReceivedMessageSize;
				binding.ReaderQuotas.MaxArrayLength = bindingDefinition.MaxArrayLength;
				binding.ReceiveTimeout = bindingDefinition.ReceiveTimeout;
				binding.SendTimeout = bindingDefinition.SendTimeout;
				binding.ReaderQuotas.MaxStringContentLength = bindingDefinition.MaxStringContentLength;

				// Named pipes accept only None and Transport here; any other value throws.
				switch ((bindingDefinition as NetNamedBindingDefinition).SecurityMode)
				{
					case NetNamedPipeSecurityType.None:
						binding.Security.Mode = NetNamedPipeSecurityMode.None;
						break;
					case NetNamedPipeSecurityType.Transport:
						binding.Security.Mode = NetNamedPipeSecurityMode.Transport;
						break;
					default:
						throw new Exception("security mode not handled");
				}

				return binding;
			}
			else
				throw new NotImplementedException("binding type not implemented");
		}
	}
}
