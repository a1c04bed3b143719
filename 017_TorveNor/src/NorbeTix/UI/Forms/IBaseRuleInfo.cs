/*
 * Rule info contract exposing an Id and trigger names, both marked ClientOption within a
 * ClientOptionProvider interface.
 */
using System;
using TorveNor.Design.Properties;
using TorveNor.Design.Form;
using TorveNor.Utilities.Data;
using Welnotec.Components;

namespace NorbeTix.UI.Forms
{
    [ClientOptionProvider]
    public interface IBaseRuleInfo
    {
        [ClientOption]
        string Id { get; }
        [ClientOption]
        String[] Triggers { get; }
    }
}
