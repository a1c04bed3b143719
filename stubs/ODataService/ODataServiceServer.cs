// Stand-in for an outside OData service: Microsoft.AspNetCore.OData serves the entity set Products, kept
// in memory, under <url>odata/ ($metadata and the set).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OData;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.OData.Routing.Controllers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.OData.ModelBuilder;

namespace ODataService
{
	public class Product
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public decimal Price { get; set; }
	}

	public class ProductsController : ODataController
	{
		private readonly List<Product> products;

		public ProductsController(List<Product> products)
		{
			this.products = products;
		}

		[EnableQuery]
		public IActionResult Get()
		{
			return Ok(products);
		}
	}

	public class ODataServiceServer : IAsyncDisposable
	{
		private readonly WebApplication app;

		/// <summary>
		/// Serves on url (e.g. http://localhost:5093/); the service root is url + "odata".
		/// </summary>
		public ODataServiceServer(string url, params Product[] products)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.UseUrls(url);
			ODataConventionModelBuilder model = new ODataConventionModelBuilder();
			model.EntitySet<Product>("Products");
			builder.Services.AddSingleton(new List<Product>(products));
			// The parts are named, as the host program is not the one that references them.
			builder.Services.AddControllers().AddApplicationPart(typeof(ProductsController).Assembly).AddApplicationPart(typeof(MetadataController).Assembly)
				.AddOData(options => options.Select().Filter().OrderBy().Count().SetMaxTop(100).AddRouteComponents("odata", model.GetEdmModel()));
			app = builder.Build();
			app.MapControllers();
			app.StartAsync().Wait();
		}

		public async ValueTask DisposeAsync()
		{
			await app.StopAsync();
			await app.DisposeAsync();
		}
	}
}
