/*
 * Core contract for a form component. It covers identity, surface and parent container, requested
 * size, tab order, visibility and enablement, and its control values. Surface,
 * IsComponentNameGenerated, IsCreatedFromData, ControlValues, SetControlValue and
 * ResetControlValues carry no ClientOption tag; every other member does. SetControlValue reads
 * from a FormDataDictionary, and ResetControlValues takes the data names to act on.
 */
using System;
using TorveNor.Design.Form;
using TorveNor.Utilities.Data;
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components;

namespace NorbeTix.UI.Forms
{
    [ClientOptionProvider]
    public interface IFormComponent
    {
        [ClientOption]
        string ComponentId { get; }
        [ClientOption]
        string ComponentName { get; }
        IFormSurface Surface { get; set; }
        [ClientOption]
        IFormContainer Container { get; set; }
        bool IsComponentNameGenerated();
        [ClientOption]
        double RequestedHeight { get; set; }
        [ClientOption]
        double RequestedWidth { get; set; }
        [ClientOption]
        int TabOrder { get; set; }
        bool IsCreatedFromData { get; set; }
        [ClientOption]
        String DefaultComponentName { get; }
        [ClientOption]
        bool RespectTabbing { get; }
        DataPair[] ControlValues { get; }
        void SetControlValue( FormDataDictionary dataDictionary );
        void ResetControlValues( string[] dataName );
        [ClientOption]
        bool IsComponentVisible { get; set; }
        [ClientOption]
        bool IsEnabled { get; set; }
    }
}
