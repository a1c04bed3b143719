namespace JalroTia.Middlewares.RewriteURL.Rules
{
    /// <summary>
    /// A rewrite rule that runs in its own place in the pipeline (set by its own Use... extension), so
    /// Startup leaves it out of the rewriter that holds the other rules.
    /// </summary>
    public interface IStandAloneRewriteRule : ITorsanixRewriteRule
    {
    }
}
