/*
 * End step whose hidden IsSetup flag lets the interceptor flow behaviors fill its input
 * definitions only once, during validation.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Utilities.AOP.AspectInterceptor
{
    [Writable]
    public class IntereceptorEndStep : EndStep
    {
        [PropertyHidden]
        public bool IsSetup { get; set; }
    }
}
