using Microsoft.AspNetCore.Rewrite;

namespace JalroTia.Middlewares.RewriteURL.Rules
{
    /// <summary>
    /// A URL rewrite rule that Startup finds in the loaded assemblies, creates through the service
    /// provider and adds to the portal's rewriter, lowest Order first.
    /// </summary>
    public interface ITorsanixRewriteRule : IRule
    {
        int Order { get; }
    }
}
