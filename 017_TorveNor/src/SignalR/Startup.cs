/*
 * Sets up the web app that hosts the hub. SignalR.Initialize uses it through UseStartup. It
 * registers the CORS, routing and SignalR services, then runs CORS, routing and endpoint
 * middleware in that order. The hub is mapped at /SignalRListener.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace TorveNor.SignalR
{
    public class Startup
    {
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddCors();
            services.AddRouting();
            services.AddSignalR(hubOptions =>
            {
                // Exceptions thrown in hub methods reach clients with their detailed messages.
                hubOptions.EnableDetailedErrors = true;
            });
        }

        public void Configure(IApplicationBuilder app)
        {
            // Setup the CORS middleware to run before SignalR.
            // This allows all origins, with credentials, as the listener did before.
            app.UseCors(policy => policy.SetIsOriginAllowed(origin => true).AllowAnyHeader().AllowAnyMethod().AllowCredentials());
            app.UseRouting();
            app.UseEndpoints(endpoints =>
            {
                // This path is both the address clients connect to and what names the hub.
                endpoints.MapHub<DecisionsSignalRHub>("/SignalRListener");
            });
        }
    }
}
