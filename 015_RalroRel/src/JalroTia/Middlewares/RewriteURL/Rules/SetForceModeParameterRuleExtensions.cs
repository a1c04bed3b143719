using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.Extensions.DependencyInjection;

namespace JalroTia.Middlewares.RewriteURL.Rules
{
    public static class SetForceModeParameterRuleExtensions
    {
        /// <summary>
        /// Runs SetForceModeParameterRule in its own rewriter at this place of the pipeline (after the
        /// session and the user context are set up). The rule is created through the registered services.
        /// </summary>
        public static IApplicationBuilder UseSetForceModeParameterRule(this IApplicationBuilder builder, IServiceCollection services)
        {
            ServiceProvider serviceProvider = services.BuildServiceProvider();
            RewriteOptions options = new RewriteOptions();
            options.Add(ActivatorUtilities.CreateInstance<SetForceModeParameterRule>(serviceProvider));
            return builder.UseRewriter(options);
        }
    }
}
