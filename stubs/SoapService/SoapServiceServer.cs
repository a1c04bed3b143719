// Stand-in for an outside SOAP service: SoapCore serves the calculator contract and its WSDL
// (<url>Calculator.asmx?wsdl) on loopback.
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SoapCore;

namespace SoapService
{
	[ServiceContract(Namespace = "http://tempuri.org/")]
	public interface ICalculatorService
	{
		[OperationContract]
		int Add(int a, int b);
	}

	public class CalculatorService : ICalculatorService
	{
		public int Add(int a, int b)
		{
			return checked(a + b);
		}
	}

	public class SoapServiceServer : IAsyncDisposable
	{
		private readonly WebApplication app;

		/// <summary>
		/// Serves on url (e.g. http://localhost:5094/); the service is url + "Calculator.asmx".
		/// </summary>
		public SoapServiceServer(string url)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.UseUrls(url);
			builder.Services.AddSoapCore();
			builder.Services.AddSingleton<ICalculatorService, CalculatorService>();
			app = builder.Build();
			((IApplicationBuilder)app).UseSoapEndpoint<ICalculatorService>("/Calculator.asmx", new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
			app.StartAsync().Wait();
		}

		public async ValueTask DisposeAsync()
		{
			await app.StopAsync();
			await app.DisposeAsync();
		}
	}
}
