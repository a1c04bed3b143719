/*
 * Rule info that adds a settable all-outcomes flag and a settable list of outcome names, both
 * tagged ClientOption.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Utilities.Data;
using Welnotec.Components;

namespace NorbeTix.UI.Forms
{
    [ClientOptionProvider]
    public interface IOutcomeBasedFormRule : IBaseRuleInfo
    {
        [ClientOption]
        bool ProcessOnAllOutcomes { get; set; }
        [ClientOption]
        string[] ProcessForOutcomes { get; set; }
    }
}
