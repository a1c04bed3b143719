/*
 * Form surface contract. It holds the root container, filters components, runs and filters
 * validation issues, and exposes data flows, custom rules, flow data, outcome scenarios, font,
 * registration id, designer size and a design-time flag. FilterChildren takes a Predicate, so the
 * caller decides which components come back. FilterValidationIssues takes one issue array and
 * returns another.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using System.Data.SqlTypes;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Controls;
using TorveNor;
using TorveNor.ComponentData;

namespace NorbeTix.UI.Forms
{
    public interface IFormSurface
    {
        IFormContainer RootContainer { get; set; }
        IEnumerable<IFormComponent> FilterChildren(Predicate<IFormComponent> verb);
        string[] CssClassList { get; set; }
        ValidationIssue[] RunComponentValidation( IFormComponent component );
        ValidationIssue[] FilterValidationIssues( ValidationIssue[] issues);
        IFormBehavior GetBehavior();
        FormDataFlow[] DataFlows { get; set; } 
        FormCustomRule[] CustomRules { get; set; }
        FormFlowData[] FormFlowData { get; set; } 
        OutcomeScenarioData[] GetOutcomeScenarios();
        LabelAttributes FormFont { get; }
        String RegistrationId { get; }
        double DesignerWidth { get; set; }
        double DesignerHeight { get; set; }
        bool IsDesignTime { get; set; }
    }
}
