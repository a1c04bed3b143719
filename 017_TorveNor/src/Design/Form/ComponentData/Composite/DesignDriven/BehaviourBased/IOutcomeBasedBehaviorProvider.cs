/*
 * Lets a behavior provider hold an outcome name and announce outcome path changes through an
 * event, whose handler takes the sender and change arguments.
 */
using System;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;
namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased
{
    public interface IOutcomeBasedBehaviorProvider
    {
        string OutcomeName { get; set; }

        event OutcomePathChangedEventHandler OutcomePathChanged;
    }

	public delegate void OutcomePathChangedEventHandler(Object sender, OutcomePathChangedEventArgs e);
}
