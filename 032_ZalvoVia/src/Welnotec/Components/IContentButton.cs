/*
 * Declares a contract exposing a button action type and an outcome path name, both settable.
 */
using System;
using TorveNor.Design.Properties;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Flow;

namespace Welnotec.Components
{
    public interface IContentButton
    {
        ButtonActionType ButtonActionType { get; set; }

        String OutcomePathName { get; set; }
    }
}
