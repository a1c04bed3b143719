/*
 * Tracks the last result of every visibility rule on a form session and turns a new result into
 * visibility or enabled-state events for the controls that rule targets. The constructor caches
 * each rule by id with a starting state of true and indexes, per control name, the rules of the
 * same kind that apply to it. ProcessResult stores the new state, recomputes each target's state
 * as the AND of all its rules, updates the component or a part of a parent component, and yields
 * events. Clear puts every stored state back to true.
 */
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Welnotec.Designers.Forms.Containers;

namespace TorveNor.Design.Form.RuleHandlers
{
    public class VisiblityEngine
    {
        /// <summary>
        /// Children of the root container, searched by name each time a rule result arrives.
        /// </summary>
        private readonly IEnumerable<IFormComponent> allControls;

        /// <summary>
        /// rule Id , tuple of visibility rule and current visbility bool
        /// </summary>
        private readonly ConcurrentDictionary<string, Tuple<FormVisibilityRule, bool>> visibilityRulesCache =
            new ConcurrentDictionary<string, Tuple<FormVisibilityRule, bool>>();

        /// <summary>
        /// Component By Visiblity rules for hide/show
        ///     controlName, ruleId
        /// </summary>
        private readonly ConcurrentDictionary<string, List<string>> componentVisibilityRules =
            new ConcurrentDictionary<string, List<string>>();

        /// <summary>
        /// component by software enabled/disabled
        ///     controlName, ruleId
        /// </summary>
        private readonly ConcurrentDictionary<string, List<string>> componentEnableRules =
            new ConcurrentDictionary<string, List<string>>();

        private IFormSessionSurface sessionSurface;

        public VisiblityEngine(IFormSessionSurface sessionSurface)
        {
            this.sessionSurface = sessionSurface;

            var allRules = sessionSurface.FormRules.OfType<FormVisibilityRule>();

            var all = this.sessionSurface.FormSurface.RootContainer.EnumerateChildren();

            foreach (var rule in allRules)
            {
                // A repeated rule id is ignored, so the first rule with that id wins.
                if (visibilityRulesCache.ContainsKey(rule.Id) == false)
                {
                    // Every rule starts as true, so a control stays visible and enabled until some
                    // rule reports false.
                    visibilityRulesCache[rule.Id] = new Tuple<FormVisibilityRule, bool>(rule, true);

                    // Rules that are not EnableDisable are filed as hide/show rules.
                    var currentRuleCollection = rule.Behavior == FormVisibilityRuleType.EnableDisable
                        ? componentEnableRules
                        : componentVisibilityRules;

                    foreach (var component in rule.ApplyToControls ?? new string[0])
                    {
                        // Blank names are skipped, and a rule that names a control twice is
                        // recorded once for it.
                        if (string.IsNullOrWhiteSpace(component) == false)
                        {
                            if (currentRuleCollection.ContainsKey(component) == false)
                            {
                                currentRuleCollection[component] = new List<string>();
                            }

                            if (currentRuleCollection[component].Contains(rule.Id) == false)
                            {
                                currentRuleCollection[component].Add(rule.Id);
                            }
                        }
                    }

                }
            }

            this.allControls = all;
        }



        /// <summary>
        /// An iterator: nothing, not even the cache update, happens until the caller enumerates it,
        /// and the child-surface reset runs only if enumeration reaches the end. Empty or unknown
        /// rule ids yield nothing.
        /// </summary>
        public IEnumerable<DecisionsFormInfoServerEvent> ProcessResult(string ruleId, bool result)
        {
            List<string> changedComponents = new List<string>();

            if (string.IsNullOrEmpty(ruleId))
                yield break;

            if (visibilityRulesCache.ContainsKey(ruleId) == false)
                yield break;


            Tuple<FormVisibilityRule, bool> visibilityTuple = visibilityRulesCache[ruleId];

            // The new result is stored before recombining, so it takes part in the AND below.
            visibilityRulesCache[ruleId] = new Tuple<FormVisibilityRule, bool>(visibilityTuple.Item1, result);

            changedComponents.AddRange(visibilityTuple.Item1.ApplyToControls ?? new string[0]);
            
            var stateChanged = false;

            foreach (var componentName in changedComponents)
            {
                if (string.IsNullOrWhiteSpace(componentName))
                    continue;

                var component = allControls.FirstOrDefault(s => s.ComponentName == componentName);

                string componentId = null;

                IFormComponent parent = null;

                if (component == null)
                {
                    // No control has this exact name, so the first control whose name is contained
                    // in it is taken as a parent and the target is treated as one of its parts;
                    // the event id is the parent id, an underscore and the part id.
                    parent = allControls.FirstOrDefault(control => componentName.Contains(control.ComponentName));

                    if (parent is ISupportParts supportPartsParent)
                    {
                        var name = supportPartsParent.GetPartIdByName(componentName, false);

                        componentId = parent.ComponentId + "_" + name;
                    }
                }
                else
                {
                    componentId = component.ComponentId;
                }

                // A name that resolves to neither a control nor a part of a parts-supporting
                // parent is skipped.
                if (string.IsNullOrEmpty(componentId))
                    continue;

                if (visibilityTuple.Item1.Behavior == FormVisibilityRuleType.HideShow)
                {
                    if (componentVisibilityRules.ContainsKey(componentName))
                    {
                        // A control is visible only if every hide/show rule on it is true: with
                        // one rule true and one false it is hidden, and it shows again only when
                        // both are true. Rule ids missing from the cache are left out of the AND.
                        bool isVisible = componentVisibilityRules[componentName]
                            .Where(r => visibilityRulesCache.ContainsKey(r)) //just in case
                            .Select(r => visibilityRulesCache[r].Item2)
                            .All(b => b);

                        // For a whole component, an event is sent only when its state actually
                        // changes.
                        if (component is SilverFormComponentBase silverFormComponent
                            && silverFormComponent.IsComponentVisible != isVisible)
                        {
                            //Mark marks as changed for event trigger
                            stateChanged = true;
                            //set new state
                            silverFormComponent.IsComponentVisible = isVisible;
                            //send change to client
                            yield return new VisibiltyEvent() {ComponentID = componentId, IsVisible = isVisible};
                        } //control was not found in the registered controls, assume that its part control
                        else if (component == null && !string.IsNullOrEmpty(componentId))
                        {
                            // For a part, the state is set through the parent and an event is sent
                            // every time, whether or not it changed.
                            if (parent is ISupportParts supportPartsParent)
                            {
                                supportPartsParent.SetPartVisible(componentName, isVisible, false);
                            }
                            
                            yield return new VisibiltyEvent() {ComponentID = componentId, IsVisible = isVisible};
                        }
                    }
                }

                if (visibilityTuple.Item1.Behavior == FormVisibilityRuleType.EnableDisable)
                {
                    if (componentEnableRules.ContainsKey(componentName))
                    {
                        // Same AND as for visibility, over the enable/disable rules for this name.
                        bool isEnabled = componentEnableRules[componentName]
                            .Where(r => visibilityRulesCache.ContainsKey(r)) //just in case
                            .Select(r => visibilityRulesCache[r].Item2)
                            .All(b => b);

                        if (component is SilverFormComponentBase silverFormComponent
                            && silverFormComponent.IsEnabled != isEnabled)
                        {
                            //Mark marks as changed for event trigger
                            stateChanged = true;
                            //set new state
                            silverFormComponent.IsEnabled = isEnabled;

                            //get the current state of rules
                            var matchingRules = componentEnableRules[componentName]
                                .Where(r => visibilityRulesCache.ContainsKey(r)) //just in case
                                .Select(r => visibilityRulesCache[r].Item1);

                            // HideControlValue follows the first enable rule listed for the
                            // control and applies only while it is disabled.
                            var current = matchingRules.FirstOrDefault();

                            var shouldHideWhenControlisDisabled = isEnabled == false && current.HideValueWhenControlIsDisabled;

                            yield return new EnabledEvent() {ComponentID = componentId, IsEnabled = isEnabled,  HideControlValue = shouldHideWhenControlisDisabled };
                        } //control was not found in the registered controls, assume that its part control
                        else if (component == null && !string.IsNullOrEmpty(componentId))
                        {
                            if (parent is ISupportParts supportPartsParent)
                            {
                                supportPartsParent.SetPartEnable(componentName, isEnabled, false);
                            }
                            
                            // Part events never carry HideControlValue.
                            yield return new EnabledEvent() {ComponentID = componentId, IsEnabled = isEnabled,};
                        }
                    }
                }

                componentId = null;
                parent = null;
            }

            // Only whole-component changes set this flag; part updates alone do not reset a child
            // surface's root container.
            if (stateChanged)
            {
                if (this.sessionSurface is IChildFormSessionSurface child)
                {
                    child.ResetRootContainer();
                }
            }
        }

        /// <summary>
        /// Puts every stored rule state back to true without touching component flags or producing
        /// events.
        /// </summary>
        public void Clear()
        {
            foreach(var key in visibilityRulesCache.Keys)
            {
                this.visibilityRulesCache[key] = new Tuple<FormVisibilityRule, bool>(visibilityRulesCache[key].Item1, true);
            }
        }
        
        
    }
}
