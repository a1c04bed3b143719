// Stand-in for an OpenID Connect provider: OpenIddict serves discovery, keys, the authorization code flow
// (PKCE), tokens and user info on loopback for one client; its users sign in on the authorization page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using OpenIddict.Abstractions;
using OpenIddict.Server;
using OpenIddict.Server.AspNetCore;
using static OpenIddict.Abstractions.OpenIddictConstants;

namespace OidcProvider
{
	/// <summary>
	/// A registered client of the provider: its id, secret and the redirect URI it may use.
	/// </summary>
	public record OpenIdClient(string ClientId, string ClientSecret, string RedirectUri);

	/// <summary>
	/// A user of the provider: signs in with email and password.
	/// </summary>
	public record OpenIdUser(string Email, string Password, string Name);

	public class OidcProviderServer : IAsyncDisposable
	{
		private readonly WebApplication app;

		/// <summary>
		/// Serves on url (e.g. http://localhost:5092/), which is also the issuer.
		/// </summary>
		public OidcProviderServer(string url, OpenIdClient client, params OpenIdUser[] users)
		{
			WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.UseUrls(url);
			builder.Services.AddAuthentication();
			builder.Services.AddOpenIddict().AddServer(options =>
			{
				options.SetIssuer(new Uri(url));
				options.SetAuthorizationEndpointUris("connect/authorize").SetTokenEndpointUris("connect/token").SetUserInfoEndpointUris("connect/userinfo");
				options.AllowAuthorizationCodeFlow().RequireProofKeyForCodeExchange();
				options.RegisterScopes(Scopes.OpenId, Scopes.Email, Scopes.Profile);
				options.AddEphemeralEncryptionKey().AddEphemeralSigningKey().DisableAccessTokenEncryption();
				// No application or token stores: the client is checked here, codes and tokens are
				// self-contained.
				options.EnableDegradedMode();
				options.AddEventHandler<OpenIddictServerEvents.ValidateAuthorizationRequestContext>(handler => handler.UseInlineHandler(context =>
				{
					if (context.ClientId != client.ClientId)
						context.Reject(Errors.InvalidClient, "Unknown client");
					else if (context.RedirectUri != client.RedirectUri)
						context.Reject(Errors.InvalidRequest, "Unknown redirect URI");
					return default;
				}));
				options.AddEventHandler<OpenIddictServerEvents.ValidateTokenRequestContext>(handler => handler.UseInlineHandler(context =>
				{
					if (context.ClientId != client.ClientId || context.ClientSecret != client.ClientSecret)
						context.Reject(Errors.InvalidClient, "Wrong client credentials");
					return default;
				}));
				options.UseAspNetCore().EnableAuthorizationEndpointPassthrough().EnableUserInfoEndpointPassthrough().DisableTransportSecurityRequirement();
			});
			app = builder.Build();
			app.UseAuthentication();
			app.MapMethods("connect/authorize", new[] { "GET", "POST" }, (HttpContext context) => Authorize(context, users));
			app.MapMethods("connect/userinfo", new[] { "GET", "POST" }, UserInfo);
			app.StartAsync().GetAwaiter().GetResult();
		}

		/// <summary>
		/// Without credentials, the sign-in page (a form posting the request back with email and
		/// password); with a user's credentials, the code for that user.
		/// </summary>
		private static IResult Authorize(HttpContext context, OpenIdUser[] users)
		{
			OpenIddictRequest request = context.GetOpenIddictServerRequest();
			string email = (string)request["email"], password = (string)request["password"];
			OpenIdUser user = users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase) && u.Password == password);
			if (user == null)
			{
				IEnumerable<string> fields = request.GetParameters().Where(p => p.Key != "email" && p.Key != "password")
					.Select(p => $"<input type=\"hidden\" name=\"{WebUtility.HtmlEncode(p.Key)}\" value=\"{WebUtility.HtmlEncode((string)p.Value)}\"/>");
				string error = email == null ? "" : "<p>Wrong email or password</p>";
				return Results.Content($"<html><body>{error}<form method=\"post\" action=\"/connect/authorize\">{string.Concat(fields)}"
					+ "<input name=\"email\"/><input name=\"password\" type=\"password\"/><button>Sign in</button></form></body></html>", "text/html");
			}
			ClaimsIdentity identity = new ClaimsIdentity(OpenIddictServerAspNetCoreDefaults.AuthenticationScheme, Claims.Name, Claims.Role);
			identity.SetClaim(Claims.Subject, user.Email.ToLowerInvariant()).SetClaim(Claims.Email, user.Email).SetClaim(Claims.Name, user.Name)
				.SetClaim(Claims.EmailVerified, true);
			identity.SetScopes(request.GetScopes());
			identity.SetDestinations(claim => new[] { Destinations.AccessToken, Destinations.IdentityToken });
			return Results.SignIn(new ClaimsPrincipal(identity), null, OpenIddictServerAspNetCoreDefaults.AuthenticationScheme);
		}

		/// <summary>
		/// The claims of the access token's user.
		/// </summary>
		private static async Task UserInfo(HttpContext context)
		{
			AuthenticateResult result = await context.AuthenticateAsync(OpenIddictServerAspNetCoreDefaults.AuthenticationScheme);
			if (!result.Succeeded)
			{
				await context.ChallengeAsync(OpenIddictServerAspNetCoreDefaults.AuthenticationScheme);
				return;
			}
			ClaimsPrincipal user = result.Principal;
			await context.Response.WriteAsJsonAsync(new Dictionary<string, object>
			{
				[Claims.Subject] = user.GetClaim(Claims.Subject),
				[Claims.Email] = user.GetClaim(Claims.Email),
				[Claims.EmailVerified] = true,
				[Claims.Name] = user.GetClaim(Claims.Name)
			});
		}

		public async ValueTask DisposeAsync()
		{
			await app.StopAsync();
			await app.DisposeAsync();
		}
	}
}
