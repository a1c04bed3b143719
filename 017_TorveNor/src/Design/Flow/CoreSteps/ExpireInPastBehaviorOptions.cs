/*
 * What to do when an expiry time is already in the past: throw an exception, or expire without
 * assigning.
 */
using System.ComponentModel;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum ExpireInPastBehaviorOptions
    {
        [Description("Throw Exception")]
        ThrowException,

        [Description("Expire Form Without Assigning")]
        Expire
    }
}
