/*
 * Builds the web host in two phases that the host calls in order. ConfigureServices registers
 * cookie authentication with data-protection keys kept on disk, SignalR and MVC with Newtonsoft
 * JSON, session, and many platform services, then keeps the service collection in a field.
 * Configure later reads that collection while it builds the request pipeline. Each request passes
 * through path base, error handling, compression, static files, session and authentication.
 * Path-matching branches then take API, REST, handler and module requests. URL rewriting, SignalR
 * hubs and conventional MVC routes handle whatever is left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Decisions.DesignerRepository.Client.Service;
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Controllers;
using RalroRel.Helpers;
using RalroRel.Middlewares;
using RalroRel.Models;
using RalroRel.Models.Account;
using RalroRel.Security;
using RalroRel.Utilities;
using RalroRel.ViewComponents;
using ZalvoVia.Mvc.Host.Helpers;
using JalroTia.Middlewares;
using JalroTia.Middlewares.RewriteURL.Rules;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace RalroRel
{
	public class Startup
	{
		/// <summary>
		/// Matched as a substring of assembly full names in GetAssembliesByIntreface, so only
		/// assemblies whose name contains this text are scanned for module middleware.
		/// </summary>
		public const string APPLICATIONNAME = "Torsanix";

		public Startup( IConfiguration configuration )
		{
			Configuration = configuration;
		}

		public IConfiguration Configuration { get; }

		/// <summary>
		/// The host calls this before Configure, and the collection it fills is kept at the end
		/// because Configure reads it again.
		/// </summary>
		public void ConfigureServices( IServiceCollection services )
		{
			// The key folder sits under the configured file storage location and is created on
			// first start, because the keys are written there.
			DirectoryInfo directory = new DirectoryInfo( Path.Combine( TorveNor.ServiceLayer.Settings.GetSettings().FileStorageLocation, @"CookieDataProduction" ) );
			if ( !directory.Exists )
			{
				directory.Create();
			}

			// Keys persist to that folder under a fixed application name. Cookies protected before
			// a restart can still be read afterwards, and so can cookies from any process that
			// shares the folder and name.
			services.AddDataProtection()
			        .PersistKeysToFileSystem( directory ).SetApplicationName( TorveNor.ServiceLayer.Settings.GetSettings().ApplicationName );
			// "Cookies" is the default scheme, so UseAuthentication in Configure authenticates
			// every request from this cookie.
			services.AddAuthentication( "Cookies" )
			        .AddCookie( options =>
			        {
				        options.Cookie    = new TorsanixAuthenticationCookieBuilder();
				        // Replaces the default login redirect, so the browser goes to the
				        // application's own login action under the current virtual path.
				        options.Events    = new CookieAuthenticationEvents()
				        {
					        OnRedirectToLogin = x =>
					        {

						        x.Response.Redirect( GetLoginUri( x ) );
						        // The handler finishes its work synchronously once the redirect is
						        // set, so it returns a completed task.
						        return	Task.CompletedTask;

					        }
				        };

			        } );

			services.AddAntiforgery( options =>
			{
				options.Cookie = new TorsanixAntiforgeryCookieBuilder();
			} );

			services.AddResponseCompression( options =>
			{
				// Without this flag the compression middleware leaves HTTPS responses
				// uncompressed.
				options.EnableForHttps = true;
			} );

			// Configure resolves the accessor registered here to set up the static context
			// proxies.
			services.AddHttpContextAccessor();
			services.AddSingleton<ContextHolder>(); // Needed by the TorsanixPage_Pathway
			services.AddScoped<FormHelper>();
			services.AddScoped<TorveNor.ServiceLayer.Services.DBQuery.PageInfo>();
			services.AddScoped<UserSpecificCache>(); // Needed by the UserService
			services.AddSingleton<TorveNor.ServiceLayer.Services.ServerManagement.ServerConfiguration>();
			services.AddScoped<PageController>(); // Needed by the Page_Controller
			services.AddSingleton<CultureInfoModel>();
			services.AddSingleton<PortalSettingsModel>();
			services.AddScoped<AccountUtilities>();
			services.AddScoped<ShowPage>(); // Needed by the Folder_index
			services.AddScoped<HomeController>();
			services.AddSingleton<ImagesCache>();
			services.AddSingleton<ImageInfoExtension>();
			services.AddScoped<PageIndexViewComponent>();
			services.AddSingleton<UserContextUtilities>();
			services.AddScoped<PortalSetUpInformationForUser>();
			services.AddSingleton<SSOHandlerHolder>();
			services.AddSingleton<DeviceUtilities>();
			services.AddScoped<ViewToStringRenderer>();

			// Platform services are registered as singletons in RegisterServices.
			RegisterServices( services );
			// IIS and Kestrel both reject synchronous reads and writes of request and response
			// bodies by default. These two options allow them for whichever server hosts the app.
			services.Configure<IISServerOptions>(options =>
			{
				options.AllowSynchronousIO = true;
			});

			services.Configure<Microsoft.AspNetCore.Server.Kestrel.Core.KestrelServerOptions>(options =>
			{
				options.AllowSynchronousIO = true;
			});

			// SignalR hub payloads use Newtonsoft JSON with the settings below. They apply to hub
			// traffic only; MVC's JSON is configured separately further down.
			services.AddSignalR()
				.AddNewtonsoftJsonProtocol( options =>
				                            {
					                            JsonSerializerSettings serializerSettings = options.PayloadSerializerSettings;
					                            // DefaultContractResolver keeps property names as
					                            // declared instead of the camel case the protocol
					                            // would otherwise use.
					                            serializerSettings.ContractResolver = new DefaultContractResolver();
					                            // With TypeNameHandling.Objects, every object
					                            // carries a $type name both when written and when
					                            // read. Incoming type names are therefore resolved
					                            // through PayloadSerializationBinder, which throws
					                            // for any type outside its allowed list.
					                            serializerSettings.TypeNameHandling = TypeNameHandling.Objects;
					                            serializerSettings.SerializationBinder = new PayloadSerializationBinder();
					                            serializerSettings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
					                            serializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
					                            // Indented output makes each payload larger but
					                            // readable. Reference loops are skipped instead of
					                            // throwing.
					                            serializerSettings.Formatting = Formatting.Indented;
					                            // Newtonsoft uses the first converter in this list
					                            // that accepts a type, so the order of these
					                            // additions matters if two of them claim the same
					                            // type.
					                            serializerSettings.Converters.Add( new TorveNor.Utilities.JSONConverters.TimespanConverter() );
					                            serializerSettings.Converters.Add( new TorveNor.Utilities.JSONConverters.DateConverter() );
					                            serializerSettings.Converters.Add( new TorveNor.ServiceLayer.Services.Image.ByteArrayConverter() );
					                            serializerSettings.Converters.Add( new TorveNor.Utilities.JSONConverters.DoubleConverter() );
					                            serializerSettings.Converters.Add( new TorveNor.Utilities.RESTServices.JSONConverters.TaldeZo() );
				                            } );

			// Session state lives in this in-process memory cache, so it is lost on restart and
			// not shared between servers.
			services.AddDistributedMemoryCache();
			services.AddSession( options =>
			{
				options.Cookie = new TorsanixSessionCookieBuilder();
			} );
			services.AddControllersWithViews( options =>
			                                  {
				                                  // Endpoint routing is turned off because
				                                  // DefaultRouting uses UseMvc with conventional
				                                  // routes, and UseMvc requires it disabled.
				                                  options.EnableEndpointRouting = false;
				                                  // The filter is global, so it runs around every
				                                  // controller action.
				                                  options.Filters.Add(typeof(InvalidUserSessionExceptionFilter));
				                                  // Inserted at index 0 so this provider is consulted
				                                  // before the built-in model binder providers.
				                                  options.ModelBinderProviders.Insert(0, new ZalvoVia.Mvc.Host.Model_Binders.CommaSeperatedStringArrayModelBinderProvider());
			                                  } )
				.SetCompatibilityVersion( CompatibilityVersion.Version_3_0 )
				.AddNewtonsoftJson( options =>
				                    {
					                    // As with SignalR, MVC JSON keeps property names in their
					                    // declared casing.
					                    options.SerializerSettings.ContractResolver = new DefaultContractResolver();
				                    } )
				.LoadModuleWebLibraries()
				.AddControllersAsServices();
			this.services = services;
			Rebex.Licensing.Key = "REBEX_LICENSE_KEY_PLACEHOLDER";
		}

		private static string GetLoginUri(RedirectContext<CookieAuthenticationOptions> options)
		{
			return options.Request.GetVirtualPath() + "/Account/Login" + new Uri( options.RedirectUri ).Query;
		}

		/// <summary>
		/// Newtonsoft calls BindToType for each $type name read from a SignalR payload. This binder
		/// resolves the name as the default binder does, then throws for any type IsAllowedType
		/// refuses.
		/// </summary>
		private sealed class PayloadSerializationBinder : DefaultSerializationBinder
		{
			private static readonly string[] AllowedNamespacePrefixes = { "TorveNor", "Torsanix", "RalroRel", "JalroTia", "ZalvoVia", "System.Collections.Generic" };

			public override Type BindToType( string assemblyName, string typeName )
			{
				Type type = base.BindToType( assemblyName, typeName );
				if ( !IsAllowedType( type ) )
				{
					throw new JsonSerializationException( "Type is not allowed in payload: " + typeName );
				}
				return type;
			}

			/// <summary>
			/// Checks a type structurally. Arrays are judged by their element type, and closed
			/// generics by their definition plus every argument. String, object and value types in
			/// System pass outright. Anything else passes only if its namespace starts with an
			/// allowed prefix. Example: List&lt;T&gt; with T in RalroRel.Models passes, since
			/// List&lt;&gt; is in System.Collections.Generic and T's namespace starts with
			/// "RalroRel". Dictionary&lt;string, Uri&gt; fails on Uri, which is in "System" but is
			/// not a value type.
			/// </summary>
			private static bool IsAllowedType( Type type )
			{
				// Null is rejected, which also covers an unresolved name or an array element or
				// generic part that came back null.
				if ( type == null )
					return false;
				if ( type.IsArray )
					return IsAllowedType( type.GetElementType() );
				// Open definitions skip this branch and go to the namespace checks below, which
				// ends the recursion. For example, int? splits into Nullable<> and Int32, and both
				// are value types in System.
				if ( type.IsGenericType && !type.IsGenericTypeDefinition )
					return IsAllowedType( type.GetGenericTypeDefinition() ) && type.GetGenericArguments().All( IsAllowedType );
				if ( type == typeof(string) || type == typeof(object) || ( type.IsValueType && type.Namespace == "System" ) )
					return true;
				// A type with no namespace gets an empty string and matches no prefix. StartsWith
				// is ordinal, so the match is case-sensitive.
				string ns = type.Namespace ?? string.Empty;
				return AllowedNamespacePrefixes.Any( p => ns.StartsWith( p, StringComparison.Ordinal ) );
			}
		}
		/// <summary>
		/// Runs after ConfigureServices. Middleware runs in the order added, so each step only sees
		/// requests that earlier steps passed on.
		/// </summary>
		public void Configure( IApplicationBuilder app )
		{
			// These static accessors are set before any middleware is added, so code that reaches
			// the HTTP context through them works from the first request.
			TorveNor.ServiceLayer.Utilities.DecisionsApplicationContext.Configure( app.ApplicationServices.GetRequiredService< Microsoft.AspNetCore.Http.IHttpContextAccessor >() );
			TorveNor.CoreUtilities.HttpContextProxy.Proxy = new RalroRel.Helpers.HttpContextProxyAccessor( app.ApplicationServices.GetRequiredService< Microsoft.AspNetCore.Http.IHttpContextAccessor >(), app.ApplicationServices.GetRequiredService< RalroRel.Helpers.ContextHolder >() );
			TorveNor.ServiceLayer.Settings dSettings = TorveNor.ServiceLayer.Settings.GetSettings();
			// With a directory name "portal", a request to "/portal/Home" gets PathBase "/portal"
			// and Path "/Home". The path checks below therefore see the path without the prefix.
			if ( !string.IsNullOrEmpty( dSettings.SelfHostingVirtualDirectoryName ) )
			{
				app.UsePathBase( "/" + dSettings.SelfHostingVirtualDirectoryName );
			}

			// Added early so exceptions thrown by any later middleware are handled by the branch
			// running GlobalExceptionHandler.
			app.UseExceptionHandler( errorApp =>
			{
				errorApp.UseMiddleware< GlobalExceptionHandler >();
			} );

			// Placed before static files and MVC so their responses can be compressed.
			app.UseResponseCompression();

			// Redirects to HTTPS only when both settings are on.
			if ( dSettings.EnableHttps && dSettings.EnableHttpToHttpsRedirection )
				app.UseHttpsRedirection();
			// Static file middlewares are tried in order, and the first that finds the file ends
			// the request. Module pages use an empty request path, so they serve root-level files
			// that the content root does not have.
			app.UseStaticFiles( new StaticFileOptions { FileProvider = new PhysicalFileProvider( TorveNor.ServiceLayer.BaseDirectoryConstant.ContentRootDirectory ) } );
			app.UseStaticFiles( new StaticFileOptions { FileProvider = new ModuleStylesLoader(), RequestPath = "/Styles/ModuleStyles" } );
			app.UseStaticFiles( new StaticFileOptions { FileProvider = new ModuleScriptsLoader(), RequestPath = "/Scripts/ModuleScripts" } );
			app.UseStaticFiles( new StaticFileOptions { FileProvider = new ModulePagesLoader(), RequestPath = "" } );
			
			app.UseMiddleware<HandleMissingStaticFiles >();
			app.UseCleanThreadVariableRequestMiddleware();
			app.UseUpdateHeadersMiddleware();
			app.UseOpenApiMiddleware( "/apidoc" );

			// Session is added before authentication, the user-context middleware and the branches
			// below, so all of them run with session available.
			app.UseSession();
			
			// The cookie scheme sets the user first, and AuthenticateByParametersMiddleware and
			// SetUserContext run after it.
			app.UseAuthentication();
			app.UseMiddleware<AuthenticateByParametersMiddleware>();
			app.UseMiddleware< SetUserContext >();

			// Reads the stored service collection, which ConfigureServices must already have
			// filled.
			app.UseSetForceModeParameterRule( this.services );
			app.UseMiddleware< RegisterUserContext >();
			// A MapWhen branch handles a matching request fully and never returns to this
			// pipeline, so branch order decides which one wins. "/API/" is matched
			// case-sensitively, while "/js/" ignores case. A path containing "/API/", "/js/" and
			// "/REST/" therefore goes to this branch.
			app.MapWhen( s => s.Request.Path.Value.Contains( "/API/" ) && s.Request.Path.Value.Contains( "/js/", StringComparison.InvariantCultureIgnoreCase ), s =>
			{
                TorsanixDotNet.Middlewares.ApiMiddlewareExtensions.UseApiMiddleware( s );
			} );

			// REST requests leave the pipeline here, before the rewriter and MVC routing.
			app.MapWhen( context => context.Request.Path.Value.Contains( "/REST/" ), t =>
			{
				JalroTia.Middlewares.RestHandlerMiddlewareExtensions.UseRestHandlerMiddleware(t);
			} );

			// Rewrite rules apply only to requests the branches above did not take.
			RewriteOptions options = GetRewriteOptions();
			app.UseRewriter( options );
			// Handler and module branches come after rewriting, so they test the rewritten path.
			this.RegisterHttpHandlers( app );
			this.RegisterModulesHandlers( app );
			// Requests no branch claimed go on to request authentication, routing, the hubs and
			// finally MVC.
			app.UseAuthenticateRequestMiddleware();
			app.UseRouting();

			app.UseEndpoints( configure =>
			{
				// The agent hub's path starts with the instance's app domain name, so it differs
				// between instances; the events hub is at a fixed path.
				configure.MapHub<TorveNor.Hubs.DecisionsAgentHub>( "/" + TorveNor.ServiceLayer.Settings.InstanceSettings.AppDomainName + "/TorsanixAgentHub" );
				configure.MapHub< TorveNor.Hubs.ClientEventsHub >( "/events" );
			});

			// Conventional MVC routing is added last, so it only sees requests no hub endpoint
			// matched.
			DefaultRouting( app);
		}

		/// <summary>
		/// Each branch tests for a case-sensitive substring anywhere in the path, in the order
		/// listed. A path containing both "/RunService" and "/PrintHandler" goes to RunService.
		/// </summary>
		public void RegisterHttpHandlers( IApplicationBuilder app )
		{

			app.MapWhen( context => context.Request.Path.Value.Contains( "/RunService" ), t =>
			{
				JalroTia.Middlewares.RunServiceMiddlewareExtensions.UseRunServiceMiddleware(t);
			} );;

			// needed only for getDocument which doesn't have a view
			app.MapWhen( context => context.Request.Path.Value.Contains( "Document/GetDocument" ), t =>
			{
				JalroTia.Middlewares.GetDocumentMiddlewareExtensions.UseGetDocumentMiddleware(t);
			} );

			app.MapWhen( context => context.Request.Path.Value.Contains( "SvgImage" ), t =>
			{
				JalroTia.Middlewares.SvgImageMiddlewareExtensions.UseSvgImageMiddleware(t);
			});

			app.MapWhen( context => context.Request.Path.Value.Contains( "/GetLogo" ), t =>
			{
				JalroTia.Middlewares.GetLogoMiddlewareExtensions.UseGetLogoMiddleware(t);
			} );

			app.MapWhen( context => context.Request.Path.Value.Contains( "HandleTokenResponse" ), t =>
			{
				JalroTia.Middlewares.OAuthTokenResponseMiddlewareExtensions.UseOAuthTokenResponseMiddleware(t);
			} );

			app.MapWhen( context => context.Request.Path.Value.Contains( "/PrintHandler" ), t =>
			{
				JalroTia.Middlewares.PrintMiddlewareExtensions.UsePrintMiddleware(t);
			} );
			app.MapWhen( context => context.Request.Path.Value.Contains( "Handlers/largefilehandler.ashx" ), t =>
			{
				t.UseMiddleware<LargeFileHandlerMiddleware>();
			});
			app.MapWhen( context => context.Request.Path.Value.Contains( "/PostDataToFlow" ), t =>
			{
				t.UseMiddleware<PostDataToFlowMiddleware>();
			});
			app.MapWhen( context => context.Request.Path.Value.Contains( "/PostCustomFormDataToFlow" ), t =>
			{
				t.UseMiddleware<PostCustomFormDataToFlowMiddleware>();
			});
			// This branch uses the middleware's own predicate instead of a path substring.
			app.MapWhen( JalroTia.Middlewares.FlowRuleApiMiddleware.IsApiRequest, t =>
			{
				t.UseMiddleware<JalroTia.Middlewares.FlowRuleApiMiddleware>();
			});
		}
		/// <summary>
		/// Maps a branch for every concrete class that implements IModuleMiddleware in the matching
		/// assemblies. Each class is created once through its parameterless constructor, only to
		/// read Route. UseMiddleware then builds the instance that actually runs in the pipeline.
		/// </summary>
		public void RegisterModulesHandlers( IApplicationBuilder app )
		{
			Type moduleMiddleware = typeof(TorveNor.Core.IModuleMiddleware);
			// The null-coalesce turns a missing list into an empty one, so the loop does nothing
			// in that case.
			foreach ( var assembly in GetAssembliesByIntreface( moduleMiddleware ) ?? Array.Empty<System.Reflection.Assembly>() )
			{
				var classTypes = assembly.GetTypes().Where( t => moduleMiddleware.IsAssignableFrom( t ) && t.IsClass && !t.IsAbstract );
				if ( classTypes == null )
				{
					return;
				}

				foreach ( Type moduleMiddlewareType in classTypes )
				{
					if ( Activator.CreateInstance( moduleMiddlewareType ) is TorveNor.Core.IModuleMiddleware loader )
					{
						// Route is matched as a case-sensitive substring. Because loader is a new
						// variable in each iteration, each branch keeps its own Route.
						app.MapWhen( context => context.Request.Path.Value.Contains( loader.Route ), t =>
						{
							t.UseMiddleware( moduleMiddlewareType );
						} );
					}
				}
			}
		}

		/// <summary>
		/// Conventional routes are tried in the order mapped.
		/// </summary>
		public void DefaultRouting( IApplicationBuilder app )
		{
			app.UseMvc( routes =>
			{
				// "API/Script/Orders" gives serviceName "Orders", with resource "DataTypes" added
				// as a default value.
				routes.MapRoute( "API Scripts", "API/Script/{serviceName}", new
				{
					controller = "API",
					action = "Script",
					resource = "DataTypes"
				} );
				routes.MapRoute( "Login Page", "Login", new
				{
					controller = "Account",
					action = "Login"
				} );
				// The catch-all takes the rest of the path, so "Folder/a/b" gives id "a/b".
				routes.MapRoute( "Folder default", "Folder/{*id}", new
				{
					controller = "Folder",
					action = "Index"
				} );

				routes.MapRoute(
					"default",
					"{controller=Home}/{action=Index}/{id?}" );
				routes.MapRoute(
					name: "MyArea",
					template: "{area:exists}/{controller=Home}/{action=Index}/{id?}"
					);

				// The bare "Path" URL reaches Home/Index with folderType set to
				// FolderNavType.Path.
				routes.MapRoute( "Navigate to Path", "Path", new
				{
					controller = "Home",
					action = "Index",
					folderType = HomeController.FolderNavType.Path
				} );
			} );
		}

		/// <summary>
		/// Filled at the end of ConfigureServices and read during Configure.
		/// </summary>
		private Microsoft.Extensions.DependencyInjection.IServiceCollection services;

		/// <summary>
		/// Every service here is a singleton, created once and shared by all requests.
		/// </summary>
		public void RegisterServices( IServiceCollection services )
		{
			services.AddSingleton<TorveNor.ServiceLayer.Services.Portal.PortalSettingsService>();                      // Needed by the Page_Controller,  AccountController
			services.AddSingleton<TorveNor.ServiceLayer.Services.Accounts.AccountService>();                           // Needed by the Page_Controller,  AccountController
			services.AddSingleton<TorveNor.ServiceLayer.Services.Folder.FolderService>();                              // Needed by the Page_Controller,  ExecuteCustomFormCoreStepViewComponentController, Folder_index
			services.AddSingleton<TorveNor.ServiceLayer.Actions.Common.CommonActionService>();                         // Needed by the FolderIndexViewComponentController, Page_Controller,
			services.AddSingleton<TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService>(); // Needed by the UserSettings
			services.AddSingleton<TorveNor.Design.Properties.ContextProviderService>();                               // Needed by the UserSettings
			services.AddSingleton<TorveNor.Design.Report.Service.ReportViewService>();                                // Needed by the AccountController
			services.AddSingleton<TorveNor.Design.Flow.Service.Execution.FlowExecutionService>();                      // Needed by the ExecuteRunFlowActionViewComponent, GetDocumentController
			services.AddSingleton<TorveNor.Design.Form.FormService>();                                                 // Needed by the FlowStepDesignerStep_ViewComponent
			services.AddSingleton<TorveNor.Design.Flow.Service.FlowEditService>();                                    // Needed by the FlowController
			services.AddSingleton<TorveNor.Design.Form.FormDesignerService>();                                         // Needed by the FormController
			services.AddSingleton<TorveNor.Design.DataStructure.DataStructureService>();                               // Needed by the DataStructureController
			services.AddSingleton<TorveNor.ServiceLayer.Services.APIService.RestAPIExecutionService>();                // Needed by the RestAPIExecutionController
			services.AddSingleton<TorveNor.ServiceLayer.Services.ServiceInformation.ServiceInformationService>();     // Needed by the ServiceInformationController
			services.AddSingleton<TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestService>();                   // Needed by the FrameworkUnitTestController
			services.AddSingleton<TorveNor.ServiceLayer.Services.Groups.GroupService>();                              // Needed by the GroupsController
			services.AddSingleton<TorveNor.ServiceLayer.Services.APIService.FlowRuleExecutionAPIService>();            // Needed by the FlowRuleApiMiddleware
			services.AddSingleton<TorveNor.ServiceLayer.Services.Document.DocumentService>();                          // Needed by the GetDocumentController
			services.AddSingleton<TorveNor.Design.Flow.CoreSteps.CustomFormBaseService>();                             // Needed by the GetDocumentController
			services.AddSingleton<TorveNor.ServiceLayer.Services.Image.ImageService>();                                // Needed by the ImageController
			services.AddSingleton<TorveNor.ServiceLayer.Services.Assignments.AssignmentService>();                     // Needed by the AssignmentController
			services.AddSingleton<TorveNor.ServiceLayer.Services.Folder.PageService>();                                // Needed by the PageController
			services.AddSingleton<TorveNor.Design.Report.Service.ReportService>();                                     // Needed by the ReportController
			services.AddSingleton<TorveNor.Design.Text.TextMergeEditService>();                                        // Needed by the TextMergeController
			services.AddSingleton<TorveNor.Design.Flow.Service.RuleEditService>();                                    // Needed by the RuleController
			services.AddSingleton<TorveNor.Design.Flow.Service.Debugging.DebugData.DebugDataService>();                // Needed by the FlowController
			services.AddSingleton<TorveNor.ServiceLayer.Services.Tagging.TaggingService>();                            // Needed by the TaggableObjectController
			services.AddSingleton<TorveNor.ServiceLayer.Services.Organization.ContactInfoService>();                   // Needed by the DesignerModel
			services.AddSingleton<TorveNor.Design.Page.PrintExportService>();                                          // Needed by the PrintExportController
			services.AddSingleton<TorveNor.ServiceLayer.Services.FileReference.FileReferenceService>();                // Needed by the HomeController
			services.AddSingleton<TorveNor.Design.Form.FormEditService>();                                             // Needed by the DataStructures
			services.AddSingleton<TorveNor.ServiceLayer.Utilities.NamedSessionService>();                              // Needed by the Services
			services.AddSingleton<AppStoreService>();                              // Needed by the DesignerModel
			services.AddSingleton<TorveNor.ServiceLayer.Services.Modules.ModuleInstallationService>();                              // Needed by the DesignerModel
			services.AddSingleton<TorveNor.ServiceLayer.Services.Aliases.EntityAliasService>();                              // Needed by the DesignerModel
			services.AddSingleton<TorveNor.Design.Flow.Service.Debugging.FlowDebugService>();                              // Needed by the DebugController
			services.AddSingleton<TorveNor.Design.Flow.Service.Debugging.RuleDebugService>();                              // Needed by the DebugController
			services.AddSingleton<TorveNor.Design.Flow.Service.Debugging.MatrixRuleDebugService>();                        // Needed by the DebugController
			services.AddSingleton<TorveNor.ServiceLayer.Services.PopularEntities.PopularEntitiesService>();                        // Needed by the DebugController
			services.AddSingleton<TorveNor.ServiceLayer.Services.StyleSheet.CssService>();                        // Needed by the FolderCascadingMasterPageModule
			services.AddSingleton<Decisions.OAuth.OAuthTokenService>();                        // Needed by the Workflow Manager
			services.AddSingleton<TorveNor.ServiceLayer.Services.ClientEvents.ClientEventsService>();                        // Needed by the FlowController
			services.AddSingleton<TorveNor.ServiceLayer.Services.ObjectLockService.ObjectLockService>();                        // Needed by the ObjectLockingController
			services.AddSingleton<TorveNor.ServiceLayer.Services.Support.SupportService>();                        // Needed by the DesignerModel
			services.AddSingleton<TorveNor.ServiceLayer.TextMergeService>();                        // Needed by the TextMergeController
			services.AddSingleton<TorveNor.Utilities.Profiler.Control.ProfileSessionService>();                  // Needed by the ProfileController
			services.AddSingleton<TorveNor.ServiceLayer.Services.Translation.TranslationService>();                        // Needed by the translate tag
			services.AddSingleton<TorveNor.ServiceLayer.Services.Comment.CommentService>();                        // Needed by the HTML Page
			services.AddSingleton<TorveNor.Design.Page.Personalization.PersonalizationService>();                        // Needed by the Page
			services.AddSingleton<TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory.ActiveDirectoryServices>();              // Needed by the WindowsLoginController
			services.AddSingleton<TorveNor.Design.Flow.Service.Execution.FlowProfileService>();                          // Needed by the ExecuteProfileFlowAction
			services.AddSingleton<TorveNor.ServiceLayer.Services.ImportExport.ImportExportService>();                     // Needed by the ActionController
			services.AddSingleton<TorveNor.ServiceLayer.Services.Organization.PhoneService>();                            // Needed by the PageController
			services.AddSingleton<ExecuteRunFlowActionViewComponent>();
		}

		/// <summary>
		/// Collects every public type implementing ITorsanixRewriteRule except stand-alone rules.
		/// Each is created with constructor arguments from the stored services and added in
		/// ascending Order. OrderBy is stable, so rules with Order 1, 5 and 5 run as 1 first, then
		/// the two 5s in discovery order.
		/// </summary>
		public RewriteOptions GetRewriteOptions()
		{
			// This provider is built separately from the stored collection, so the singletons it
			// creates are not the instances the host's own provider hands out.
			ServiceProvider serviceProvider = this.services.BuildServiceProvider();
			List< ITorsanixRewriteRule > rules = new List< ITorsanixRewriteRule >();
			IEnumerable< Type > ruleTypes = TorveNor.Utilities.TypeUtilities.FindAllPublicTypes( typeof(ITorsanixRewriteRule) )
			                                                          .Where( s => !typeof(IStandAloneRewriteRule).IsAssignableFrom( s ) );

			foreach ( Type t in ruleTypes )
			{
				// ActivatorUtilities picks a public constructor and resolves its parameters from
				// that provider.
				rules.Add( ActivatorUtilities.CreateInstance( serviceProvider, t ) as ITorsanixRewriteRule );
			}

			IOrderedEnumerable< ITorsanixRewriteRule > torsanixRules = rules.OrderBy( rw => rw.Order );

			var rewriteOptions = new RewriteOptions();
			foreach ( ITorsanixRewriteRule rule in torsanixRules )
			{
				rewriteOptions.Add( rule );
			}

			return rewriteOptions;
		}
		#region Register Modules

		/// <summary>
		/// Static, so all Startup instances share it; it records assembly scan failures.
		/// </summary>
		private static TorveNor.Log log = new TorveNor.Log( "Startup" );

		/// <summary>
		/// Get the assemblies whose name contains the application name and which contain a class implementing the interface.
		/// </summary>
		/// <param name="type">Type of the interface</param>
		private IEnumerable< System.Reflection.Assembly > GetAssembliesByIntreface( Type type )
		{
			List< System.Reflection.Assembly > assemblies = new List< System.Reflection.Assembly >();
			// Only assembly names containing the application name are checked:
			// "Torsanix.Modules.Foo" would be scanned, but "System.Linq" would not.
			foreach ( var assembly in AppDomain.CurrentDomain.GetAssemblies().Where( t => t.FullName.Contains( APPLICATIONNAME ) ) )
			{
				if ( CheckAssemblyContainsType( assembly, type ) )
				{
					assemblies.Add( assembly );
				}
			}

			return assemblies;
		}

		/// <summary>
		/// Check if the passed assembly(module) contains a class of this type
		/// </summary>
		/// <param name="assembly">The assembly that we need to check</param>
		/// <param name="type">Type that we need to find in assembly</param>
		/// <returns>True if type was found in the assemblies</returns>
		private bool CheckAssemblyContainsType( System.Reflection.Assembly assembly, Type type )
		{
			// Null input returns false without scanning.
			if ( type == null || assembly == null )
			{
				return false;
			}

			bool isTypeFound = false;

			try
			{
				foreach ( var assemblyType in assembly.GetTypes() )
				{
					// Abstract classes count here, unlike the concrete-only filter in
					// RegisterModulesHandlers.
					isTypeFound = type.IsAssignableFrom( assemblyType ) && assemblyType.IsClass;

					if ( isTypeFound )
					{
						break;
					}
				}
			}
			catch ( Exception exception )
			{
				// If scanning throws, the error is logged and the result stays false, because the
				// loop only stops early after a match.
				log.Exception( exception );
			}

			return isTypeFound;
		}
		#endregion
	}
}
