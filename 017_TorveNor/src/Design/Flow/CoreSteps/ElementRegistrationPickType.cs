/*
 * How an element registration is chosen: picked, selected at runtime, or by champion/challenger.
 */
using TorveNor.ServiceLayer;
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum ElementRegistrationPickType
    {
        Pick,
        [Description("Runtime Selection")]
        Runtime,
        [Description("Champion/Challenger")]
        ChampionChallenger
    };
}
