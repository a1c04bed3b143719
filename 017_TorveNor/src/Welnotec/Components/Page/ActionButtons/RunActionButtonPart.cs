/*
 * Defines a run-action part shown as a button, whose only added setting is its text; attributes
 * mark it as stored, visible in parts, designer and report viewer, and listed under Actions.
 */
using NorbeTix.UI.Core;
using Newtonsoft.Json;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using System.ComponentModel;
using Welnotec.Components.Page.Components;
using System;
using TorveNor;

namespace Welnotec.Components.Page.ActionButtons
{
    [Writable]
    [ComponentVisibilityType(ComponentVisibilityType.Part | ComponentVisibilityType.Designer | ComponentVisibilityType.ReportViewer)]
    [Category("Actions")]
    [DevelopmentState(DevelopmentState.Complete)]
    public class RunActionButtonPart : BaseRunActionPart
    {
        /// <summary>
        /// Default text, so a new part has a caption before any configuration.
        /// </summary>
        string text = "Execute Action";

        public RunActionButtonPart()
        {
            Title = "Run Current Folder Action' as Button";
        }

        [WritableValue]
        [PropertyClassification(4, "Button Text", new string[] { "Common Properties" })]
        [RequiredProperty("Text can not be null")]
        public string Text
        {
            get => text;
            // Notifies after storing, without equality or null checks, so listeners read the new
            // value.
            set { text = value; OnPropertyChanged(nameof(Text)); }
        }
    }

}
