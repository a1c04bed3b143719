/*
 * Product edition names; the last three carry Obsolete yet stay in place, keeping every implicit
 * value unchanged.
 */
using System;

namespace TorveNor
{
    public enum ProductFamily
    {
        Rule,
        Workflow,
        StandardProduction,
        NonProduction,
        Enterprise,
        Development,
        UnlimitedDevelopment,
        Repository,
        Personal,
        [Obsolete]
        Decisions,
        [Obsolete]
        HL7Flow,
        [Obsolete]
        UnlimitedDevelopmentServer
    }
}
